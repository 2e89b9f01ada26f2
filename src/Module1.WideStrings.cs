internal partial class Module1
{
	/// <summary>Offset 20 takes the length, and a terminating 0 follows the last character.</summary>
	internal unsafe static void SetStdStringLength(std.StdString* s, uint _Newsize)
	{
		*(int*)((byte*)s + 20) = (int)_Newsize;
		GetStdStringData(s)[_Newsize] = '\0';
	}
	/// <summary>
	/// The characters move to a heap buffer of the new capacity, with room for the terminator,
	/// keeping the first _Oldlen of them. An old heap buffer is freed.
	/// </summary>
	internal unsafe static void GrowStdString(std.StdString* s, uint _Newsize, uint _Oldlen)
	{
		char* ptr = AllocateCharBuffer(null, _Newsize + 1);
		if (0u < _Oldlen)
		{
			MoveWideChars(ptr, _Newsize + 1, GetStdStringData(s), _Oldlen);
		}
		if (8u <= (uint)(*(int*)((byte*)s + 24)))
		{
			memutil_free(*(void**)((byte*)s + 4));
		}
		*(nint*)((byte*)s + 4) = (nint)ptr;
		*(int*)((byte*)s + 24) = (int)_Newsize;
		SetStdStringLength(s, _Oldlen);
	}
	internal unsafe static std.StdString* AssignChars(std.StdString* s, char* _Ptr, uint _Count)
	{
		// Characters of the string itself are taken as its own substring, since a resize could
		// free them before they are copied.
		if (IsInsideStdString(s, _Ptr))
		{
			return AssignSubstring(s, s, (uint)(_Ptr - GetStdStringData(s)), _Count);
		}
		if (ResizeStdString(s, _Count, false))
		{
			MoveWideChars(GetStdStringData(s), (uint)(*(int*)((byte*)s + 24)), _Ptr, _Count);
			SetStdStringLength(s, _Count);
		}
		return s;
	}
}
