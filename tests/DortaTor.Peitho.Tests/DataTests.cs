/*
 * Exercises three helpers from the Peitho namespace: a Json.NET converter for byte arrays, a
 * content hash and array fill extensions. Each fact builds its input inline and checks the result
 * directly, so the facts share no state. Payload and Cell exist only as inputs to those helpers.
 */
namespace DortaTor.Peitho.Tests
{
    using System;
    using System.Linq;
    using Newtonsoft.Json;
    using Xunit;

    public class DataTests
    {
        /// <summary>
        /// Mixes a public field with a property, so the converter's output can be checked for a
        /// byte array and for an ordinary member next to it.
        /// </summary>
        public class Payload
        {
            public byte[] Data;
            public string Name { get; set; }
        }

        /// <summary>
        /// Empty reference type, so that separate instances per slot can be told apart by
        /// reference.
        /// </summary>
        public class Cell
        {
        }

        [Fact]
        public void ByteArrayConverterWritesNumbersOnOneLineAndReadsThemBack()
        {
            var settings = new JsonSerializerSettings { Formatting = Formatting.Indented, Converters = { new ByteArrayConverter() } };

            var json = JsonConvert.SerializeObject(new Payload { Data = new byte[] { 1, 2, 255 }, Name = "x" }, settings);
            var back = JsonConvert.DeserializeObject<Payload>(json, settings);

            // Json.NET writes byte arrays as base64 by default. With the converter the bytes come
            // out as numbers on one line with no spaces, while the next member still starts on its
            // own line indented by two spaces.
            Assert.Contains("\"Data\":[1,2,255]", json);
            Assert.Contains(Environment.NewLine + "  \"Name\": \"x\"", json);
            Assert.Equal(new byte[] { 1, 2, 255 }, back.Data);
            Assert.Equal("x", back.Name);
        }

        [Fact]
        public void ByteArrayConverterStillReadsBase64()
        {
            // Reading still accepts a base64 string as well as a number array, so JSON written
            // without the converter still loads.
            var back = JsonConvert.DeserializeObject<byte[]>("\"AQL/\"", new ByteArrayConverter());

            Assert.Equal(new byte[] { 1, 2, 255 }, back);
        }

        [Fact]
        public void HashFollowsContentsAndOrder()
        {
            var a = new Payload { Data = new byte[] { 1, 2 }, Name = "n" };
            var b = new Payload { Data = new byte[] { 1, 2 }, Name = "n" };
            var c = new Payload { Data = new byte[] { 2, 1 }, Name = "n" };

            // Two separate objects with equal contents hash the same, and swapping the two bytes
            // changes the hash, so array order counts. Null hashes to 0, and a string falls
            // through to its own GetHashCode.
            Assert.Equal(Hashing.Hash(a), Hashing.Hash(b));
            Assert.NotEqual(Hashing.Hash(a), Hashing.Hash(c));
            Assert.Equal(0, Hashing.Hash(null));
            Assert.Equal("s".GetHashCode(), Hashing.Hash("s"));
        }

        [Fact]
        public void HashWalksEveryElementOfAMultiDimensionalArray()
        {
            var a = new int[,] { { 1, 2 }, { 3, 4 } };
            var b = new int[,] { { 1, 2 }, { 3, 5 } };

            Assert.NotEqual(Hashing.Hash(a), Hashing.Hash(b));
            // An empty two-dimensional array and an empty one-dimensional array hash alike, so the
            // shape adds nothing when there are no elements.
            Assert.Equal(Hashing.Hash(new int[0, 3]), Hashing.Hash(new int[0]));
        }

        [Fact]
        public void PopulateGivesEverySlotItsOwnInstance()
        {
            // Three overloads are used. With no argument each slot gets its own new instance, and
            // with a function that function fills each slot. With a string, each slot of the Uri
            // array ends up holding a Uri with that host.
            var grid = new Cell[2, 3].Populate();
            var cube = new int[2, 2, 2].Populate(() => 7);
            var list = new Uri[2].Populate("http://127.0.0.1/");

            Assert.NotSame(grid[0, 0], grid[1, 2]);
            Assert.All(cube.Cast<int>(), v => Assert.Equal(7, v));
            Assert.Equal("127.0.0.1", list[1].Host);
        }

        [Fact]
        public void PopulateNDimHonoursLowerBounds()
        {
            var array = Array.CreateInstance(typeof(int), new[] { 2, 2 }, new[] { 1, 5 });
            var next = 0;

            // The indices run from 1 to 2 and from 5 to 6, not from 0. The counter shows one call
            // per slot, with the first slot given 1 and the last given 4.
            array.PopulateNDim(() => ++next);

            Assert.Equal(1, array.GetValue(1, 5));
            Assert.Equal(4, array.GetValue(2, 6));
        }
    }
}
