/*
 * Exercises the module's wide-string helpers on raw std.StdString memory, reading length, capacity
 * and data pointer from fixed byte offsets. One test moves a string from inline text to a larger
 * buffer and back; the other checks that bad offsets and counts throw and leave the text
 * unchanged.
 */
using System;
using System.Runtime.InteropServices;
using Bentley.Ustn;
using Xunit;

public unsafe class WideStringTests
{
    static string Text(std.StdString* s)
    {
        // Length sits at byte 20; each result must also end in a zero just past the length.
        int length = *(int*)((byte*)s + 20);
        char* data = Module1.GetStdStringData(s);
        Assert.Equal('\0', data[length]);
        return new string(data, 0, length);
    }

    static int Capacity(std.StdString* s)
    {
        return *(int*)((byte*)s + 24);
    }

    static bool IsInline(std.StdString* s)
    {
        // Inline text means the data pointer is the buffer starting 4 bytes into the struct.
        return Module1.GetStdStringData(s) == (char*)((byte*)s + 4);
    }

    [Fact]
    public void BuildsGrowsAssignsErasesAndCopiesWideStrings()
    {
        WString first, second;
        std.StdString* a = (std.StdString*)&first;
        std.StdString* b = (std.StdString*)&second;
        fixed (char* shortText = "short", longText = "a longer string")
        {
            Module1.InitWStringFromChars(&first, shortText);
            Assert.Equal("short", Text(a));
            Assert.True(IsInline(a));

            Module1.AssignChars(a, longText);
            Assert.Equal("a longer string", Text(a));
            // Fifteen characters leave the inline buffer, and the new capacity equals the length.
            Assert.Equal(15, Capacity(a));
            Assert.False(IsInline(a));
        }

        Module1.InitWString(&second);
        Module1.AssignSubstring(b, a, 2, 6);
        Assert.Equal("longer", Text(b));
        Assert.True(IsInline(b));

        // A count of 100 from offset 9 is cut to the 6 characters left, giving "string"; the next
        // call copies from inside its own buffer.
        Module1.AssignSubstring(a, a, 9, 100);
        Assert.Equal("string", Text(a));
        Module1.AssignChars(a, Module1.GetStdStringData(a) + 2, 3);
        Assert.Equal("rin", Text(a));

        Module1.EraseChars(b, 1, 2);
        Assert.Equal("lger", Text(b));
        Module1.ReserveCapacity(b, 20);
        Assert.Equal(20, Capacity(b));
        Assert.Equal("lger", Text(b));

        sbyte* narrow = stackalloc sbyte[16];
        Module1.CopyWStringToNarrow(&second, narrow, 0);
        Assert.Equal("lger", new string(narrow));

        Module1.ClearWString(&second);
        Assert.Equal("", Text(b));
        Assert.Equal(7, Capacity(b));
        Module1.ReleaseStdString(a);
    }

    [Fact]
    public void RefusesAnOffsetPastTheLengthAndALengthOverTheLimit()
    {
        // 28 bytes covers every offset read above, up to the capacity at 24.
        IntPtr memory = Marshal.AllocHGlobal(28);
        std.StdString* s = Module1.InitStdString((std.StdString*)memory);
        fixed (char* text = "abc")
        {
            Module1.AssignChars(s, text);
        }

        Assert.Throws<ArgumentOutOfRangeException>(() => Module1.AssignSubstring((std.StdString*)memory, (std.StdString*)memory, 4, 1));
        Assert.Throws<ArgumentOutOfRangeException>(() => Module1.EraseChars((std.StdString*)memory, 4, 1));
        Assert.Throws<ArgumentException>(() => Module1.AssignChars((std.StdString*)memory, (char*)8, 2147483647u));
        // The refused calls left the string as it was.
        Assert.Equal("abc", Text(s));
        Module1.ReleaseStdString(s);
        Marshal.FreeHGlobal(memory);
    }
}
