/*
 * Execute returns an IEnumerator, so whoever iterates it advances the request one step at a time.
 */
using System.Collections;

public interface IRequest
{
	IEnumerator Execute();
}
