/*
 * Checks the string marshaling in the nuevo assembly, reached through an extern alias, by building
 * native memory by hand. UnicodeStringMarshaler hands out a native copy of a managed string.
 * marshal_context.ConvertToString and Module1.ToManagedString read MSVC x64 std::wstring and
 * std::string objects that Layout writes into four-long arrays.
 */
extern alias nuevo;
using System;
using System.Runtime.InteropServices;
using System.Text;
using nuevo::msclr.interop;
using Xunit;

namespace ObsaDex.Tests.Nuevo
{
    using Module1 = nuevo::Module1;
    using std = nuevo::std;

    public unsafe class MarshalTests
    {
        [Fact]
        public void UnicodeStringMarshalerHandsOutANativeCopyAndNullForNull()
        {
            char* text;
            // The native pointer is valid only inside the using block; new string copies the text
            // before the marshaler is disposed.
            using (new UnicodeStringMarshaler(&text, "Grüße"))
            {
                Assert.Equal("Grüße", new string(text));
            }

            // A non-null value is put in first, so the test proves the marshaler writes null for a
            // null string and does not just leave the pointer alone.
            char* none = (char*) 1;
            using (new UnicodeStringMarshaler(&none, null))
            {
                Assert.True(none == null);
            }
        }

        [Theory]
        [InlineData("Grüße")]
        [InlineData("Grüße, länger")]
        public void StdStringsConvertFromTheirOwnBufferOrTheHeap(string value)
        {
            var wide = Encoding.Unicode.GetBytes(value);
            var utf8 = Encoding.UTF8.GetBytes(value);
            var wideString = new long[4];
            var narrowString = new long[4];
            fixed (byte* wideHeap = wide, utf8Heap = utf8)
            fixed (long* w = wideString, n = narrowString)
            {
                Layout(w, wideHeap, wide, value.Length, 8);
                // Wide length is counted in chars, narrow length in UTF-8 bytes.
                Layout(n, utf8Heap, utf8, utf8.Length, 16);

                using (var context = new marshal_context())
                {
                    Assert.Equal(value, context.ConvertToString((std.wstring*) w));
                }

                Assert.Equal(value, Module1.ToManagedString((std.@string*) n));
            }
        }

        [Fact]
        public void WideStringPastIntMaxIsRefused()
        {
            var huge = new long[4];
            fixed (long* w = huge)
            {
                // The data pointer aims at the array itself, so any read stays inside memory the
                // test owns.
                w[0] = (long) (w + 1);
                w[2] = w[3] = (1L << 32) + 1; // past INT_MAX, and 1 once cut to int
                var at = (IntPtr) w;
                using (var context = new marshal_context())
                {
                    // The size is checked before it is narrowed to int, so the call throws instead
                    // of reading one character.
                    Assert.Throws<ArgumentOutOfRangeException>(() => context.ConvertToString((std.wstring*) at));
                }
            }
        }

        // MSVC x64 basic_string: 16-byte buffer or pointer, then size and capacity
        private static void Layout(long* s, byte* heap, byte[] data, int length, int bufferUnits)
        {
            // The test is strict (<) because one unit of the buffer is kept for the terminator,
            // which leaves a capacity of 7 wide or 15 narrow units.
            var fits = length < bufferUnits;
            if (fits)
            {
                Marshal.Copy(data, 0, (IntPtr) s, data.Length);
            }
            else
            {
                *(byte**) s = heap;
            }

            s[2] = length;
            s[3] = fits ? bufferUnits - 1 : length;
        }
    }
}
