using System;
using System.Runtime.InteropServices;
using Common.EUSignDroid;
using Xunit;

namespace DM.Tests
{
    public class SigningTests
    {
        [Fact]
        public void Strings_cross_to_the_library_in_cp1251_and_come_back()
        {
            var marshal = new IEUSignCP.EUMarshal("Подпись: Иванов И. И.", true);

            Assert.Equal("Подпись: Иванов И. И.".Length, (int)marshal.DataLength);
            Assert.Equal(0xCF, Marshal.ReadByte(marshal.DataPtr));
            Assert.Equal("Подпись: Иванов И. И.", marshal.GetStringData(false));
        }

        [Fact]
        public void A_buffer_the_library_returns_is_read_with_its_length()
        {
            var data = new byte[] { 0x30, 0x82, 0x01, 0x00, 0xFF };
            var marshal = new IEUSignCP.EUMarshal(true);
            var libraryBuffer = Marshal.AllocHGlobal(data.Length);
            Marshal.Copy(data, 0, libraryBuffer, data.Length);
            Marshal.WriteIntPtr(marshal.DataPtr, libraryBuffer);
            Marshal.WriteIntPtr(marshal.BinaryDataLengthPtr, (IntPtr)data.Length);

            Assert.Equal(data, marshal.GetBinaryData(false));
            Marshal.FreeHGlobal(libraryBuffer);
        }
    }
}
