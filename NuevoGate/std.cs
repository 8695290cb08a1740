/*
 * Fixed-size blocks matching the 64-bit layout of the C++ standard library's string types and
 * their parts. Each std::string and std::wstring takes 32 bytes: a 16-byte union (_Bxty) holding
 * either the inline characters or a pointer to them, then the length at byte 16 and the capacity
 * at byte 24. These are the offsets that Module1's StringData and StringLength read. Allocators
 * hold no state and take 1 byte, the smallest size a type can have.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace std
{
    // std::wstring
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    [NativeCppClass]
    internal struct wstring
    {
        private long _storage;
    }

    // std::string
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    [NativeCppClass]
    internal struct @string
    {
        private long _storage;
    }

    // std::allocator<char>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    [NativeCppClass]
    internal struct allocator_char
    {
        private byte _storage;
    }

    // std::allocator<char> of the string's compressed pair
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    [NativeCppClass]
    internal struct allocator_char_of_pair
    {
        private byte _storage;
    }

    // std::_String_val<std::_Simple_types<char>>
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    [NativeCppClass]
    internal struct _String_val_char
    {
        private long _storage;

        /// <summary>
        /// 16 bytes inline: 15 chars plus a terminator; longer text lives elsewhere and the first 8
        /// bytes become the pointer to it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 16)]
        [NativeCppClass]
        internal struct _Bxty
        {
            private long _storage;
        }
    }

    // std::_Compressed_pair<std::allocator<char>, std::_String_val<...>>
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    [NativeCppClass]
    internal struct _Compressed_pair_char
    {
        /// <summary>
        /// The allocator is empty, so the pair takes no more than the 32-byte string value.
        /// </summary>
        private long _storage;
    }

    // const std::_Compressed_pair<std::allocator<char>, std::_String_val<...>>
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    [NativeCppClass]
    internal struct _Compressed_pair_char_const
    {
        private long _storage;
    }

    [StructLayout(LayoutKind.Sequential, Size = 1)]
    [NativeCppClass]
    internal struct cm
    {
        private byte _storage;
    }

    // std::_Compressed_pair<std::allocator<wchar_t>, std::_String_val<...>>
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    [NativeCppClass]
    internal struct _Compressed_pair_wchar_t
    {
        private long _storage;
    }

    // const std::_Compressed_pair<std::allocator<wchar_t>, std::_String_val<...>>
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    [NativeCppClass]
    internal struct _Compressed_pair_wchar_t_const
    {
        private long _storage;
    }

    // std::_String_val<std::_Simple_types<wchar_t>>
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    [NativeCppClass]
    internal struct _String_val_wchar_t
    {
        private long _storage;

        /// <summary>
        /// The same 16 bytes hold 8 wchar_t, so at most 7 characters plus a terminator fit inline.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 16)]
        [NativeCppClass]
        internal struct _Bxty
        {
            private long _storage;
        }
    }

    // std::allocator<wchar_t> of the wide string's compressed pair
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    [NativeCppClass]
    internal struct allocator_wchar_t_of_pair
    {
        private byte _storage;
    }

    // std::allocator<wchar_t>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    [NativeCppClass]
    internal struct allocator_wchar_t
    {
        private byte _storage;
    }

    [StructLayout(LayoutKind.Sequential, Size = 1)]
    [NativeCppClass]
    internal struct _Nil
    {
        private byte _storage;
    }

    /// <summary>
    /// 8 bytes, one pointer wide; the iterator base below takes 16, two pointers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct _Container_base12
    {
        private long _storage;
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [NativeCppClass]
    internal struct _Iterator_base12
    {
        private long _storage;
    }

    /// <summary>
    /// 16 bytes, two pointers wide.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [NativeCppClass]
    internal struct exception_ptr
    {
        private long _storage;
    }
}
