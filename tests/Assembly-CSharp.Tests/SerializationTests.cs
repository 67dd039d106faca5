/*
 * Checks two pieces of maths code. The first test writes a list, a hash set, a dictionary and a
 * ParabolRange3 one after another into one memory stream. It then reads them back in the same
 * order, each with the matching serializer, and checks that the stream has been read to its end.
 * The second test checks that a cut by several planes clamps a position onto any plane it lies
 * beyond.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SerializationTests
    {
        [Fact]
        public void CollectionsAndRangesReadBackEqual()
        {
            var list = new List<vec3i> { new vec3i(1, 2, 3), new vec3i(-4, 5, 6) };
            var set = new HashSet<vec3i> { new vec3i(7, 8, 9) };
            // The range is built with its larger bound first; the read-back checks below expect
            // min 0.5 and max 2, so the bounds come back ordered.
            var map = new Dictionary<vec3i, FloatRange> { { new vec3i(1, 1, 1), new FloatRange(2f, 0.5f) } };
            // The x range gets (3, 1) before (-1, 2); the checks below expect (-1, 2) as min and
            // (3, 1) as max, so the x part is ordered as well.
            var range = new ParabolRange3(new ParabolRange(new Vector2(3, 1), new Vector2(-1, 2)), new FloatRange(0, 1), new FloatRange(-2, 4));

            var stream = new MemoryStream();
            var output = new BinaryWriter(stream);
            output.WriteList(list);
            SerializationUtility.Write(output, set, new DefaultHashSetSerializer<vec3i>());
            SerializationUtility.Write(output, map, new DictionarySerializer<vec3i, FloatRange>(Serializer<vec3i>.Default, Serializer<FloatRange>.Default));
            SerializationUtility.Write(output, range);

            // Rewinds so that the reads start at the first written value; reads must follow the
            // write order, since nothing in the stream marks where each value begins.
            stream.Position = 0;
            var input = new BinaryReader(stream);
            Assert.Equal(list, input.ReadList<vec3i>());
            HashSet<vec3i> setRead = SerializationUtility.Read(input, new DefaultHashSetSerializer<vec3i>());
            Assert.Equal(set, setRead);
            var mapRead = SerializationUtility.Read(input, new DictionarySerializer<vec3i, FloatRange>(Serializer<vec3i>.Default, Serializer<FloatRange>.Default));
            Assert.Equal(0.5f, mapRead[new vec3i(1, 1, 1)].min);
            Assert.Equal(2f, mapRead[new vec3i(1, 1, 1)].max);
            ParabolRange3 rangeRead = SerializationUtility.Read<ParabolRange3>(input);
            Assert.Equal(new Vector2(-1, 2), rangeRead.x.min);
            Assert.Equal(new Vector2(3, 1), rangeRead.x.max);
            Assert.Equal(-2f, rangeRead.z.min);
            Assert.Equal(4f, rangeRead.z.max);
            // Reading must use up exactly the bytes written, so no serializer reads more or less
            // than its writer wrote.
            Assert.Equal(stream.Length, stream.Position);
        }

        [Fact]
        public void MultiPlaneCutClampsVerticesOntoThePlanes()
        {
            // The box x <= 1, y <= 1, z <= 1: the planes' normals point outwards.
            var planes = new[] { new Plane(Vector3.right, Vector3.right), new Plane(Vector3.up, Vector3.up), new Plane(Vector3.forward, Vector3.forward) };
            var cut = new MultiPlaneCutTransformation(0, planes, null);

            Assert.Equal(new Vector3(0, 0, 0), cut.GetTransformedPosition(null, null, Vector3.zero, Vector3.zero));
            Assert.Equal(new Vector3(1, 0.5f, 0), cut.GetTransformedPosition(null, null, Vector3.zero, new Vector3(3, 0.5f, 0)));
            // (3, 2, -2) lies beyond both the x and the y plane, so both coordinates clamp to 1; z
            // is inside its plane and stays at -2.
            Assert.Equal(new Vector3(1, 1, -2), cut.GetTransformedPosition(null, null, Vector3.zero, new Vector3(3, 2, -2)));
            Assert.Equal(new Vector3(1, 1, 1), cut.GetTransformedPosition(null, null, Vector3.zero, new Vector3(3, 2, 5)));
        }
    }
}
