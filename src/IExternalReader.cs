/*
 * Contract for reading a value of type T from a binary stream.
 */
using System.IO;
using UnityEngine;

public interface IExternalReader<T> {

	void Read(BinaryReader input, out T result);

}
