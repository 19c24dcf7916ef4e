/*
 * Tests SerializeAndDeserialize with a class of supported field types, laid out back to back with
 * no padding, and with a class whose long field is refused.
 */
using System;
using Elneto.Utilities;
using Xunit;

namespace Elneto.Utilities.Tests
{
    public class AllFields
    {
        public byte B; public ushort U16; public short I16; public uint U32; public int I32; public float F; public double D;
        public int[] Arr = new int[3];
    }
    public class WithLong { public long L; }

    public class SerializationTests
    {
        [Fact]
        public void RoundTripKeepsEveryFieldInAFlatLayout()
        {
            var o = new AllFields { B = 7, U16 = 65000, I16 = -300, U32 = 4000000000, I32 = -123456, F = 1.5f, D = -2.25, Arr = new[] { 1, -2, 3 } };
            byte[] bytes = SerializeAndDeserialize.Serialize(o);
            // 1 byte + 2 + 2 + 4 + 4 + 4 + 8 for the double + 3 ints of 4 bytes each gives 37.
            Assert.Equal(37, SerializeAndDeserialize.SizeOf(typeof(AllFields)));
            Assert.Equal(37, bytes.Length);
            Assert.Equal(7, bytes[0]);
            // The double follows 1 + 2 + 2 + 4 + 4 + 4 = 17 bytes of earlier fields.
            Assert.Equal(-2.25, BitConverter.ToDouble(bytes, 17));
            var back = (AllFields)SerializeAndDeserialize.Deserialize(bytes, typeof(AllFields));
            Assert.Equal((7, 65000, -300, 4000000000u, -123456, 1.5f, -2.25), (back.B, back.U16, back.I16, back.U32, back.I32, back.F, back.D));
            Assert.Equal(new[] { 1, -2, 3 }, back.Arr);
        }

        [Fact]
        public void UnsupportedFieldsAndWrongSizedInputAreRefused()
        {
            Assert.Throws<NotImplementedException>(() => SerializeAndDeserialize.SizeOf(typeof(WithLong)));
            Assert.Throws<NotImplementedException>(() => SerializeAndDeserialize.Serialize(new WithLong()));
            Assert.Throws<NotImplementedException>(() => SerializeAndDeserialize.Deserialize(new byte[8], typeof(WithLong)));
            // Input one byte longer than the layout throws IndexOutOfRangeException, while input
            // one byte shorter throws an ArgumentException.
            Assert.Throws<IndexOutOfRangeException>(() => SerializeAndDeserialize.Deserialize(new byte[38], typeof(AllFields)));
            Assert.ThrowsAny<ArgumentException>(() => SerializeAndDeserialize.Deserialize(new byte[36], typeof(AllFields)));
        }
    }
}
