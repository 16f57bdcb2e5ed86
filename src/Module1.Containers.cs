/*
 * Container primitives that work on raw native memory by byte offset, with 32-bit pointers. A
 * string is a 24-byte object that holds up to seven UTF-16 characters inline and a heap pointer
 * beyond that, with the size at offset 16 and the capacity at 20. A dynamic array is three words:
 * first, last and end of storage. Growth helpers allocate a new block, build the new element there
 * first, relocate old elements with memmove and free the old block. Destroy helpers free contained
 * storage and delete the object itself only when the low flag bit is set. Tree, list and range
 * helpers erase nodes and scan character ranges.
 */
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Copy-assigns the string at _Right into _this. The source text is read inline when its
	/// capacity is 7 or less, and through its pointer otherwise. When the new size exceeds the
	/// current capacity, it allocates (capacity + 1) * 2 bytes. That capacity is the size with its
	/// low three bits set or 1.5 times the old capacity, whichever is larger. The text is copied
	/// before the old heap buffer is freed. Example: old capacity 7 and size 10 give capacity 15, a
	/// 32-byte buffer.
	/// </summary>
	internal static unsafe std.at* AssignString(std.at* _this, std.at* _Right)
	{
		char* _Ptr;
		char* _Source;
		uint _Newsize;
		uint _Oldcapacity;
		uint _Newcapacity;
		if (_this == _Right)
		{
			return _this;
		}
		_Newsize = *(uint*)((nint)_Right + 16);
		_Source = *(uint*)((nint)_Right + 20) > 7u ? *(char**)_Right : (char*)_Right;
		_Oldcapacity = *(uint*)((nint)_this + 20);
		if (_Newsize > _Oldcapacity)
		{
			_Newcapacity = _Newsize | 7u;
			if (_Newcapacity < (_Oldcapacity >> 1) + _Oldcapacity)
			{
				_Newcapacity = (_Oldcapacity >> 1) + _Oldcapacity;
			}
			_Ptr = (char*)@new((_Newcapacity + 1u) * 2u);
			memmove((void*)_Ptr, (void*)_Source, _Newsize * 2u);
			if (_Oldcapacity > 7u)
			{
				delete(*(void**)_this, (_Oldcapacity + 1u) * 2u);
			}
			*(int*)_this = (int)_Ptr;
			*(int*)((nint)_this + 20) = (int)_Newcapacity;
		}
		else
		{
			_Ptr = _Oldcapacity > 7u ? *(char**)_this : (char*)_this;
			memmove((void*)_Ptr, (void*)_Source, _Newsize * 2u);
		}
		// The terminator always goes right after the copied text, within the capacity + 1 slots.
		_Ptr[_Newsize] = '\0';
		*(int*)((nint)_this + 16) = (int)_Newsize;
		return _this;
	}

	/// <summary>
	/// Frees any heap buffer and resets the string to the empty inline state: size 0, capacity 7,
	/// first character zero. MoveString and the copy helpers rely on this state before writing into
	/// a string.
	/// </summary>
	internal static unsafe void TidyString(std.at* _this)
	{
		uint _Capacity = *(uint*)((nint)_this + 20);
		if (_Capacity > 7u)
		{
			delete(*(void**)_this, (_Capacity + 1u) * 2u);
		}
		*(int*)((nint)_this + 16) = 0;
		*(int*)((nint)_this + 20) = 7;
		*(short*)_this = 0;
	}

	/// <summary>
	/// Takes the source's 24 bytes as they are, so a heap pointer changes owner, and resets the
	/// source to the empty inline state. A heap buffer already in _this is overwritten without
	/// being freed, so callers run TidyString first.
	/// </summary>
	internal static unsafe void MoveString(std.at* _this, std.at* _Right)
	{
		memmove((void*)_this, (void*)_Right, 24u);
		*(int*)((nint)_Right + 16) = 0;
		*(int*)((nint)_Right + 20) = 7;
		*(short*)_Right = 0;
	}

	/// <summary>
	/// Compares UTF-16 code units over the shorter length, then compares lengths, and returns -1, 0
	/// or 1. Example: "ab" against "abc" matches two units and returns -1 because the left is
	/// shorter.
	/// </summary>
	internal static unsafe int CompareStrings(std.at* _Left, std.at* _Right)
	{
		char* _Lptr = *(uint*)((nint)_Left + 20) > 7u ? *(char**)_Left : (char*)_Left;
		char* _Rptr = *(uint*)((nint)_Right + 20) > 7u ? *(char**)_Right : (char*)_Right;
		uint _Lsize = *(uint*)((nint)_Left + 16);
		uint _Rsize = *(uint*)((nint)_Right + 16);
		uint _Count = _Lsize < _Rsize ? _Lsize : _Rsize;
		for (uint _Idx = 0u; _Idx < _Count; _Idx++)
		{
			if (_Lptr[_Idx] != _Rptr[_Idx])
			{
				return _Lptr[_Idx] < _Rptr[_Idx] ? -1 : 1;
			}
		}
		if (_Lsize < _Rsize)
		{
			return -1;
		}
		return _Lsize > _Rsize ? 1 : 0;
	}

	/// <summary>
	/// Builds a copy of value at the end pointer and advances that pointer by 24 bytes. Capacity is
	/// not checked here, so the caller must already know there is room; EmplaceStringReallocate
	/// covers a full block.
	/// </summary>
	internal static unsafe std.at* EmplaceStringWithRoom(std.fb* vector, std.at* value)
	{
		std.at* _Result = *(std.at**)((nint)vector + 4);
		*(int*)((nint)_Result + 16) = 0;
		*(int*)((nint)_Result + 20) = 7;
		*(short*)_Result = 0;
		AssignString(_Result, value);
		*(int*)((nint)vector + 4) = (int)_Result + 24;
		return _Result;
	}

	/// <summary>
	/// Inserts a copy of value at _Whereptr when the block is full. The new element is built in the
	/// new block first. Then the elements before and after it are moved bytewise around it, the old
	/// block is freed and the three words point into the new block. Example: with 3 strings and an
	/// insert at index 1, the copy lands at byte 24, string 0 at byte 0 and strings 1 and 2 from
	/// byte 48, giving 4 elements.
	/// </summary>
	internal static unsafe std.at* EmplaceStringReallocate(std.fb* vector, uint _Whereptr, std.at* value)
	{
		int _First = *(int*)vector;
		int _Last = *(int*)((nint)vector + 4);
		uint _Oldsize = (uint)(_Last - _First) / 24u;
		// 178956970 * 24 = 4294967280, the largest element count whose byte size fits in uint, so
		// reaching it leaves no room to grow.
		if (_Oldsize == 178956970u)
		{
			ThrowLengthError();
		}
		uint _Newcapacity = CalculateGrowth(vector, _Oldsize + 1u);
		std.at* _Newvec = Allocate((std.fz*)vector, _Newcapacity);
		int _Whereoff = (int)_Whereptr - _First;
		std.at* _Constructed = (std.at*)((nint)_Newvec + _Whereoff);
		*(int*)((nint)_Constructed + 16) = 0;
		*(int*)((nint)_Constructed + 20) = 7;
		*(short*)_Constructed = 0;
		// Copying value before the old block is freed keeps value readable even when it lives
		// inside this same vector.
		AssignString(_Constructed, value);
		memmove((void*)_Newvec, (void*)_First, (uint)_Whereoff);
		memmove((void*)((nint)_Constructed + 24), (void*)_Whereptr, (uint)(_Last - (int)_Whereptr));
		if (_First != 0)
		{
			delete((void*)_First, (uint)(*(int*)((nint)vector + 8) - _First));
		}
		*(int*)vector = (int)_Newvec;
		*(int*)((nint)vector + 4) = (int)_Newvec + (int)(_Oldsize + 1u) * 24;
		*(int*)((nint)vector + 8) = (int)_Newvec + (int)_Newcapacity * 24;
		return _Constructed;
	}

	/// <summary>
	/// Empties each string, frees the block by its capacity span and zeroes the three words. A zero
	/// first word means there is nothing to free.
	/// </summary>
	internal static unsafe void TidyStringVector(std.fb* _this)
	{
		int _First = *(int*)_this;
		if (_First != 0)
		{
			int _Last = *(int*)((nint)_this + 4);
			for (int _Current = _First; _Current != _Last; _Current = _Current + 24)
			{
				TidyString((std.at*)_Current);
			}
			delete((void*)_First, (uint)(*(int*)((nint)_this + 8) - _First));
			*(int*)_this = 0;
			*(int*)((nint)_this + 4) = 0;
			*(int*)((nint)_this + 8) = 0;
		}
	}

	/// <summary>
	/// Frees the block without per-element cleanup and zeroes the three words.
	/// </summary>
	internal static unsafe void TidyFiscalTagVector(std.ss* _this)
	{
		int _First = *(int*)_this;
		if (_First != 0)
		{
			delete((void*)_First, (uint)(*(int*)((nint)_this + 8) - _First));
			*(int*)_this = 0;
			*(int*)((nint)_this + 4) = 0;
			*(int*)((nint)_this + 8) = 0;
		}
	}

	/// <summary>
	/// Writes _Count zero bytes from _First and returns the address just past them. A _Count of 0
	/// returns _First.
	/// </summary>
	internal static unsafe byte* ZeroConstructBytes(byte* _First, uint _Count, std.fi* _Al)
	{
		while (_Count != 0u)
		{
			*_First = 0;
			_First = _First + 1;
			_Count = _Count - 1u;
		}
		return _First;
	}

	/// <summary>
	/// For a non-zero _Count, allocates the buffer and copies the range between the two pointed-to
	/// pointers, setting the last word to the end of the copy. A _Count of 0 leaves the vector as
	/// it is.
	/// </summary>
	internal static unsafe void ConstructBytes(std.ey* vector, uint _Count, byte** _First, byte** _Last)
	{
		if (_Count != 0u)
		{
			if (_Count > 2147483647u)
			{
				ThrowLengthError();
			}
			AllocateBuffer((std.om*)vector, _Count);
			*(int*)((nint)vector + 4) = (int)UninitializedCopy(*_First, *_Last, *(byte**)vector, (std.fi*)vector);
		}
	}

	/// <summary>
	/// Grows the byte buffer to _Newsize. It allocates the capacity from CalculateGrowth,
	/// zero-fills the bytes from the old size up to _Newsize, moves the old bytes to the front,
	/// frees the old block and rewrites the three words. _Newsize must be at least the current
	/// size, because the unsigned difference is the fill count. Example: growing 5 bytes to 8
	/// zeroes bytes 5 to 7 and moves bytes 0 to 4.
	/// </summary>
	internal static unsafe void ResizeBytesReallocate(std.ey* vector, uint _Newsize, std._Value_init_tag* _Val)
	{
		void* _Ptr;
		if (_Newsize > 2147483647u)
		{
			ThrowLengthError();
		}
		int _First = *(int*)vector;
		uint _Oldsize = (uint)(*(int*)((nint)vector + 4) - _First);
		uint _Newcapacity = CalculateGrowth(vector, _Newsize);
		if (_Newcapacity >= 4096u)
		{
			_Ptr = AllocateLargeBlock(_Newcapacity);
		}
		else if (_Newcapacity != 0u)
		{
			_Ptr = @new(_Newcapacity);
		}
		else
		{
			_Ptr = null;
		}
		ZeroConstructBytes((byte*)((nint)_Ptr + (int)_Oldsize), _Newsize - _Oldsize, (std.fi*)vector);
		UninitializedMove((byte*)_First, (byte*)(_First + (int)_Oldsize), (byte*)_Ptr, (std.fi*)vector);
		if (_First != 0)
		{
			delete((void*)_First, (uint)(*(int*)((nint)vector + 8) - _First));
		}
		*(int*)vector = (int)_Ptr;
		*(int*)((nint)vector + 4) = (int)_Ptr + (int)_Newsize;
		*(int*)((nint)vector + 8) = (int)_Ptr + (int)_Newcapacity;
	}

	/// <summary>
	/// Copies [_First, _Last) so that it ends at _Dest, and returns the start of the copy, _Dest
	/// minus the byte length; memmove allows the ranges to overlap. Example: three characters are 6
	/// bytes, copied to _Dest - 6.
	/// </summary>
	internal static unsafe char* MoveBackward(char* _First, char* _Last, char* _Dest)
	{
		uint length = (uint)((nint)_Last - (nint)_First);
		return (char*)memmove((void*)((nint)_Dest - (int)length), (void*)_First, length);
	}

	/// <summary>
	/// Allocates raw storage for _Count 104-byte records, with limit 41297762 (41297762 * 104 =
	/// 4294967248) and the same allocator choice by size.
	/// </summary>
	internal static unsafe Protocol.CashRegisterVatData* AllocateVatData(std.sx* allocator, uint _Count)
	{
		uint size;
		if (_Count > 41297762)
		{
			ThrowLengthError();
		}
		size = _Count * 104;
		return (Protocol.CashRegisterVatData *) ((size < 4096) ? ((size != 0) ? (void*) @new(size) : null) : (void*) AllocateLargeBlock(size));
	}

	/// <summary>
	/// Does the same for 72-byte records; 59652323 * 72 = 4294967256.
	/// </summary>
	internal static unsafe Protocol.FiscalRegisterTaxItem* AllocateTaxItems(std.sz* allocator, uint _Count)
	{
		uint size;
		if (_Count > 59652323)
		{
			ThrowLengthError();
		}
		size = _Count * 72;
		return (Protocol.FiscalRegisterTaxItem *) ((size < 4096) ? ((size != 0) ? (void*) @new(size) : null) : (void*) AllocateLargeBlock(size));
	}

	/// <summary>
	/// Discards every record and reserves room for at least _Newsize. The new capacity is 1.5 times
	/// the old one, raised to _Newsize if smaller and capped at 41297762. The cap check subtracts
	/// instead of adding, so it cannot overflow. Example: old capacity 4 and _Newsize 5 give 6; old
	/// capacity 0 and _Newsize 3 give 3. Old records are destroyed and freed before
	/// BuyVatDataStorage allocates, so no contents survive.
	/// </summary>
	internal static unsafe void ClearAndReserveVatData(std.sp* vector, uint _Newsize)
	{
		uint _Newcapacity;
		if (_Newsize > 41297762u)
		{
			ThrowLengthError();
		}
		int _First = *(int*)vector;
		uint _Oldcapacity = (uint)(*(int*)((nint)vector + 8) - _First) / 104u;
		if (_Oldcapacity > 41297762u - (_Oldcapacity >> 1))
		{
			_Newcapacity = 41297762u;
		}
		else
		{
			_Newcapacity = (_Oldcapacity >> 1) + _Oldcapacity;
			if (_Newcapacity < _Newsize)
			{
				_Newcapacity = _Newsize;
			}
		}
		if (_First != 0)
		{
			int _Last = *(int*)((nint)vector + 4);
			for (int _Current = _First; _Current != _Last; _Current = _Current + 104)
			{
				DestroyVatData((Protocol.CashRegisterVatData*)_Current, 0u);
			}
			delete((void*)_First, _Oldcapacity * 104u);
			*(int*)vector = 0;
			*(int*)((nint)vector + 4) = 0;
			*(int*)((nint)vector + 8) = 0;
		}
		BuyVatDataStorage(vector, _Newcapacity);
	}

	/// <summary>
	/// Performs the same clear-and-reserve for 52-byte records. The capacity comes from
	/// CalculateSupportedCommandGrowth before the three words are zeroed.
	/// </summary>
	internal static unsafe void ClearAndReserveSupportedCommands(std.st* vector, uint _Newsize)
	{
		if (_Newsize > 82595524u)
		{
			ThrowLengthError();
		}
		uint _Newcapacity = CalculateSupportedCommandGrowth(vector, _Newsize);
		int _First = *(int*)vector;
		if (_First != 0)
		{
			int _Last = *(int*)((nint)vector + 4);
			for (int _Current = _First; _Current != _Last; _Current = _Current + 52)
			{
				DestroySupportedCommand((Protocol.SupportedCommand*)_Current, 0u);
			}
			delete((void*)_First, (uint)(*(int*)((nint)vector + 8) - _First));
			*(int*)vector = 0;
			*(int*)((nint)vector + 4) = 0;
			*(int*)((nint)vector + 8) = 0;
		}
		BuySupportedCommandStorage(vector, _Newcapacity);
	}

	/// <summary>
	/// Works like ClearAndReserveVatData, for 72-byte records with limit 59652323.
	/// </summary>
	internal static unsafe void ClearAndReserveTaxItems(std.su* vector, uint _Newsize)
	{
		uint _Newcapacity;
		if (_Newsize > 59652323u)
		{
			ThrowLengthError();
		}
		int _First = *(int*)vector;
		uint _Oldcapacity = (uint)(*(int*)((nint)vector + 8) - _First) / 72u;
		if (_Oldcapacity > 59652323u - (_Oldcapacity >> 1))
		{
			_Newcapacity = 59652323u;
		}
		else
		{
			_Newcapacity = (_Oldcapacity >> 1) + _Oldcapacity;
			if (_Newcapacity < _Newsize)
			{
				_Newcapacity = _Newsize;
			}
		}
		if (_First != 0)
		{
			int _Last = *(int*)((nint)vector + 4);
			for (int _Current = _First; _Current != _Last; _Current = _Current + 72)
			{
				DestroyTaxItem((Protocol.FiscalRegisterTaxItem*)_Current, 0u);
			}
			delete((void*)_First, _Oldcapacity * 72u);
			*(int*)vector = 0;
			*(int*)((nint)vector + 4) = 0;
			*(int*)((nint)vector + 8) = 0;
		}
		BuyTaxItemStorage(vector, _Newcapacity);
	}

	/// <summary>
	/// Copy-constructs _Count records into raw memory at _Dest. Each target gets its int at offset
	/// 0, and its two strings at offsets 8 and 40 are set to the empty inline state first, because
	/// CopyVatData assigns into those strings and needs valid ones. Returns the address past the
	/// last record built.
	/// </summary>
	internal static unsafe Protocol.CashRegisterVatData* UninitializedCopyVatData(Protocol.CashRegisterVatData* _First, uint _Count, Protocol.CashRegisterVatData* _Dest, std.sx* _Al)
	{
		while (_Count != 0u)
		{
			*(int*)_Dest = *(int*)_First;
			*(int*)((nint)_Dest + 24) = 0;
			*(int*)((nint)_Dest + 28) = 7;
			*(short*)((nint)_Dest + 8) = 0;
			*(int*)((nint)_Dest + 56) = 0;
			*(int*)((nint)_Dest + 60) = 7;
			*(short*)((nint)_Dest + 40) = 0;
			CopyVatData(_Dest, _First);
			_Dest = (Protocol.CashRegisterVatData*)((nint)_Dest + 104);
			_First = (Protocol.CashRegisterVatData*)((nint)_First + 104);
			_Count = _Count - 1u;
		}
		return _Dest;
	}

	/// <summary>
	/// Does the same for 52-byte records: the int at 0 is copied, and the strings at 4 and 28 are
	/// each made empty and then filled by AssignString.
	/// </summary>
	internal static unsafe Protocol.SupportedCommand* UninitializedCopySupportedCommands(Protocol.SupportedCommand* _First, uint _Count, Protocol.SupportedCommand* _Dest, std.sy* _Al)
	{
		while (_Count != 0u)
		{
			*(int*)_Dest = *(int*)_First;
			*(int*)((nint)_Dest + 20) = 0;
			*(int*)((nint)_Dest + 24) = 7;
			*(short*)((nint)_Dest + 4) = 0;
			*(int*)((nint)_Dest + 44) = 0;
			*(int*)((nint)_Dest + 48) = 7;
			*(short*)((nint)_Dest + 28) = 0;
			AssignString((std.at*)((nint)_Dest + 4), (std.at*)((nint)_First + 4));
			AssignString((std.at*)((nint)_Dest + 28), (std.at*)((nint)_First + 28));
			_Dest = (Protocol.SupportedCommand*)((nint)_Dest + 52);
			_First = (Protocol.SupportedCommand*)((nint)_First + 52);
			_Count = _Count - 1u;
		}
		return _Dest;
	}

	/// <summary>
	/// Works like UninitializedCopyVatData, for 72-byte records copied through CopyTaxItem.
	/// </summary>
	internal static unsafe Protocol.FiscalRegisterTaxItem* UninitializedCopyTaxItems(Protocol.FiscalRegisterTaxItem* _First, uint _Count, Protocol.FiscalRegisterTaxItem* _Dest, std.sz* _Al)
	{
		while (_Count != 0u)
		{
			*(int*)_Dest = *(int*)_First;
			*(int*)((nint)_Dest + 24) = 0;
			*(int*)((nint)_Dest + 28) = 7;
			*(short*)((nint)_Dest + 8) = 0;
			*(int*)((nint)_Dest + 56) = 0;
			*(int*)((nint)_Dest + 60) = 7;
			*(short*)((nint)_Dest + 40) = 0;
			CopyTaxItem(_Dest, _First);
			_Dest = (Protocol.FiscalRegisterTaxItem*)((nint)_Dest + 72);
			_First = (Protocol.FiscalRegisterTaxItem*)((nint)_First + 72);
			_Count = _Count - 1u;
		}
		return _Dest;
	}

	/// <summary>
	/// Performs the same insertion as EmplaceStringReallocate for 56-byte records, copied bytewise
	/// by CopyPaymentTypeInfo; the limit is 76695844.
	/// </summary>
	internal static unsafe Protocol.FiscalRegisterPaymentTypeInfo* EmplacePaymentTypeReallocate(std.sv* vector, Protocol.FiscalRegisterPaymentTypeInfo* _Whereptr, Protocol.FiscalRegisterPaymentTypeInfo* _Obj)
	{
		int _First = *(int*)vector;
		int _Last = *(int*)((nint)vector + 4);
		uint _Oldsize = (uint)(_Last - _First) / 56u;
		if (_Oldsize == 76695844u)
		{
			ThrowLengthError();
		}
		uint _Newcapacity = CalculatePaymentTypeGrowth(vector, _Oldsize + 1u);
		Protocol.FiscalRegisterPaymentTypeInfo* _Newvec = AllocatePaymentTypeInfos((std.ta*)vector, _Newcapacity);
		int _Whereoff = (int)_Whereptr - _First;
		Protocol.FiscalRegisterPaymentTypeInfo* _Constructed = (Protocol.FiscalRegisterPaymentTypeInfo*)((nint)_Newvec + _Whereoff);
		CopyPaymentTypeInfo(_Constructed, _Obj);
		memmove((void*)_Newvec, (void*)_First, (uint)_Whereoff);
		memmove((void*)((nint)_Constructed + 56), (void*)_Whereptr, (uint)(_Last - (int)_Whereptr));
		if (_First != 0)
		{
			delete((void*)_First, (uint)(*(int*)((nint)vector + 8) - _First));
		}
		*(int*)vector = (int)_Newvec;
		*(int*)((nint)vector + 4) = (int)_Newvec + (int)(_Oldsize + 1u) * 56;
		*(int*)((nint)vector + 8) = (int)_Newvec + (int)_Newcapacity * 56;
		return _Constructed;
	}

	internal static unsafe Protocol.FiscalRegisterPaymentTypeInfo* CopyPaymentTypeInfo(Protocol.FiscalRegisterPaymentTypeInfo* _this, Protocol.FiscalRegisterPaymentTypeInfo* _Right)
	{
		memmove((void*)_this, (void*)_Right, 56u);
		return _this;
	}

	/// <summary>
	/// Tidies the strings at offsets 40 and 8, then deletes the 104-byte record only when the low
	/// flag bit is set. The in-place loops, such as ClearAndReserveVatData, pass 0 and free the
	/// block themselves.
	/// </summary>
	internal static unsafe void* DestroyVatData(Protocol.CashRegisterVatData* _this, uint _Flags)
	{
		TidyString((std.at*)((nint)_this + 40));
		TidyString((std.at*)((nint)_this + 8));
		if ((_Flags & 1u) != 0u)
		{
			delete((void*)_this, 104u);
		}
		return _this;
	}

	/// <summary>
	/// Does the same for 72-byte tax items.
	/// </summary>
	internal static unsafe void* DestroyTaxItem(Protocol.FiscalRegisterTaxItem* _this, uint _Flags)
	{
		TidyString((std.at*)((nint)_this + 40));
		TidyString((std.at*)((nint)_this + 8));
		if ((_Flags & 1u) != 0u)
		{
			delete((void*)_this, 72u);
		}
		return _this;
	}

	/// <summary>
	/// Does the same for 52-byte records, with strings at offsets 28 and 4.
	/// </summary>
	internal static unsafe void* DestroySupportedCommand(Protocol.SupportedCommand* _this, uint _Flags)
	{
		TidyString((std.at*)((nint)_this + 28));
		TidyString((std.at*)((nint)_this + 4));
		if ((_Flags & 1u) != 0u)
		{
			delete((void*)_this, 52u);
		}
		return _this;
	}

	/// <summary>
	/// Tidies nothing here; only the flag-driven delete of 56 bytes remains.
	/// </summary>
	internal static unsafe void* DestroyPaymentTypeInfo(Protocol.FiscalRegisterPaymentTypeInfo* _this, uint _Flags)
	{
		if ((_Flags & 1u) != 0u)
		{
			delete((void*)_this, 56u);
		}
		return _this;
	}

	/// <summary>
	/// Tidies the string at the start of the value; with the low flag bit set, it also deletes 32
	/// bytes.
	/// </summary>
	internal static unsafe void* DestroyMapValue(std.ow* _this, uint _Flags)
	{
		TidyString((std.at*)_this);
		if ((_Flags & 1u) != 0u)
		{
			delete((void*)_this, 32u);
		}
		return _this;
	}

	internal static unsafe SendPluItemResult* CopyPluItemResult(SendPluItemResult* _this, SendPluItemResult* _Right)
	{
		memmove((void*)_this, (void*)_Right, 48u);
		return _this;
	}

	/// <summary>
	/// Performs the same insertion as EmplaceStringReallocate for 48-byte results; the limit is
	/// 89478485 (89478485 * 48 = 4294967280).
	/// </summary>
	internal static unsafe SendPluItemResult* EmplacePluItemResultReallocate(CppResultVector* vector, SendPluItemResult* _Whereptr, SendPluItemResult* _Val)
	{
		int _First = *(int*)vector;
		int _Last = *(int*)((nint)vector + 4);
		uint _Oldsize = (uint)(_Last - _First) / 48u;
		if (_Oldsize == 89478485u)
		{
			ThrowLengthError();
		}
		uint _Newcapacity = GetGrowthCapacity(vector, _Oldsize + 1u);
		SendPluItemResult* _Newvec = AllocPluItemResults((CppResultBuffer*)vector, _Newcapacity);
		int _Whereoff = (int)_Whereptr - _First;
		SendPluItemResult* _Constructed = (SendPluItemResult*)((nint)_Newvec + _Whereoff);
		CopyPluItemResult(_Constructed, _Val);
		memmove((void*)_Newvec, (void*)_First, (uint)_Whereoff);
		memmove((void*)((nint)_Constructed + 48), (void*)_Whereptr, (uint)(_Last - (int)_Whereptr));
		if (_First != 0)
		{
			delete((void*)_First, (uint)(*(int*)((nint)vector + 8) - _First));
		}
		*(int*)vector = (int)_Newvec;
		*(int*)((nint)vector + 4) = (int)_Newvec + (int)(_Oldsize + 1u) * 48;
		*(int*)((nint)vector + 8) = (int)_Newvec + (int)_Newcapacity * 48;
		return _Constructed;
	}

	internal static unsafe void TidyResultVector(CppResultVector* _this)
	{
		int _First = *(int*)_this;
		if (_First != 0)
		{
			delete((void*)_First, (uint)(*(int*)((nint)_this + 8) - _First));
			*(int*)_this = 0;
			*(int*)((nint)_this + 4) = 0;
			*(int*)((nint)_this + 8) = 0;
		}
	}

	/// <summary>
	/// Copies 48 bytes to the end pointer and advances it. Capacity is not checked, so the caller
	/// must know there is room beforehand.
	/// </summary>
	internal static unsafe VideoDeviceInfoNet* EmplaceVideoDeviceInfoWithRoom(CppVideoInfoVector* vector, VideoDeviceInfoNet* _Val)
	{
		VideoDeviceInfoNet* _Result = *(VideoDeviceInfoNet**)((nint)vector + 4);
		memmove((void*)_Result, (void*)_Val, 48u);
		*(int*)((nint)vector + 4) = (int)_Result + 48;
		return _Result;
	}

	/// <summary>
	/// Performs the same reallocating insert for 48-byte entries as EmplacePluItemResultReallocate.
	/// </summary>
	internal static unsafe VideoDeviceInfoNet* EmplaceVideoDeviceInfoReallocate(CppVideoInfoVector* vector, VideoDeviceInfoNet* _Whereptr, VideoDeviceInfoNet* _Val)
	{
		int _First = *(int*)vector;
		int _Last = *(int*)((nint)vector + 4);
		uint _Oldsize = (uint)(_Last - _First) / 48u;
		if (_Oldsize == 89478485u)
		{
			ThrowLengthError();
		}
		uint _Newcapacity = GetVideoGrowthCapacity(vector, _Oldsize + 1u);
		VideoDeviceInfoNet* _Newvec = AllocVideoDeviceInfos((CppVideoInfoBuffer*)vector, _Newcapacity);
		int _Whereoff = (int)_Whereptr - _First;
		VideoDeviceInfoNet* _Constructed = (VideoDeviceInfoNet*)((nint)_Newvec + _Whereoff);
		memmove((void*)_Constructed, (void*)_Val, 48u);
		memmove((void*)_Newvec, (void*)_First, (uint)_Whereoff);
		memmove((void*)((nint)_Constructed + 48), (void*)_Whereptr, (uint)(_Last - (int)_Whereptr));
		if (_First != 0)
		{
			delete((void*)_First, (uint)(*(int*)((nint)vector + 8) - _First));
		}
		*(int*)vector = (int)_Newvec;
		*(int*)((nint)vector + 4) = (int)_Newvec + (int)(_Oldsize + 1u) * 48;
		*(int*)((nint)vector + 8) = (int)_Newvec + (int)_Newcapacity * 48;
		return _Constructed;
	}

	/// <summary>
	/// Erases from the root at head offset 4, then deletes the 40-byte head. The next three helpers
	/// differ only in node type and head size (52, 32 and 24 bytes).
	/// </summary>
	internal static unsafe void EraseFontTreeAndHead(std.pc* _this, std.pi* _Al)
	{
		std.pb* _Head = *(std.pb**)_this;
		EraseFontTree(_this, _Al, *(std.pb**)((nint)_Head + 4));
		delete((void*)_Head, 40u);
	}

	internal static unsafe void EraseTreeAndHead(std.pe* _this, std.pl* _Al)
	{
		std.pd* _Head = *(std.pd**)_this;
		EraseTree(_this, _Al, *(std.pd**)((nint)_Head + 4));
		delete((void*)_Head, 52u);
	}

	internal static unsafe void EraseNodeTreeAndHead(std.abz* _this, std.acc* _Al)
	{
		std.aby* _Head = *(std.aby**)_this;
		EraseNodeTree(_this, _Al, *(std.aby**)((nint)_Head + 4));
		delete((void*)_Head, 32u);
	}

	internal static unsafe void EraseSubtreeAndHead(std.pa* _this)
	{
		std.yv* _Head = *(std.yv**)_this;
		EraseSubtree((std.yw*)_this, (std.zf*)_this, *(std.yv**)((nint)_Head + 4));
		delete((void*)_Head, 24u);
	}

	/// <summary>
	/// Finds the node whose key equals _Keyval. The loop keeps the lowest node whose key is not
	/// less than _Keyval, moving left at offset 0 past such nodes and right at offset 8 otherwise.
	/// That node matches only if _Keyval is not less than its key; with no match, the head's
	/// address is returned. Example: keys B, D, F searched for C end at D, and since C &lt; D the
	/// result is the head.
	/// </summary>
	internal static unsafe int FindNode(std.oj* _this, std.at* _Keyval)
	{
		std.pd* _Head = *(std.pd**)_this;
		std.pd* _Trynode = *(std.pd**)((nint)_Head + 4);
		std.pd* _Bound = _Head;
		while (*(sbyte*)((nint)_Trynode + 13) == 0)
		{
			if (CompareStrings((std.at*)((nint)_Trynode + 16), _Keyval) < 0)
			{
				_Trynode = *(std.pd**)((nint)_Trynode + 8);
			}
			else
			{
				_Bound = _Trynode;
				_Trynode = *(std.pd**)_Trynode;
			}
		}
		if (_Bound == _Head || CompareStrings(_Keyval, (std.at*)((nint)_Bound + 16)) < 0)
		{
			return (int)_Head;
		}
		return (int)_Bound;
	}

	/// <summary>
	/// Tidies the key string at offset 16 and deletes the 52-byte node. The overloads below do the
	/// same for 44-byte nodes.
	/// </summary>
	internal static unsafe void FreeKeyedNode(std.pl* _Al, std.pd* _Ptr)
	{
		TidyString((std.at*)((nint)_Ptr + 16));
		delete((void*)_Ptr, 52u);
	}

	internal static unsafe void FreeKeyedNode(std.zh* _Al, std.yz* _Ptr)
	{
		TidyString((std.at*)((nint)_Ptr + 16));
		delete((void*)_Ptr, 44u);
	}

	internal static unsafe void FreeKeyedNode(std.zi* _Al, std.wm* _Ptr)
	{
		TidyString((std.at*)((nint)_Ptr + 16));
		delete((void*)_Ptr, 44u);
	}

	internal static unsafe void FreeKeyedNode(std.acb* _Al, std.abw* _Ptr)
	{
		TidyString((std.at*)((nint)_Ptr + 16));
		delete((void*)_Ptr, 44u);
	}

	/// <summary>
	/// Detaches every node before freeing: the head's two link words point back at itself and the
	/// count at offset 4 becomes 0. The old chain is then walked from the saved first node, reading
	/// each next link before FreeBlock releases the node, until the walk returns to the head.
	/// </summary>
	internal static unsafe void ClearList(std.ew* _this)
	{
		int _Head = *(int*)_this;
		int _Pnode = *(int*)_Head;
		*(int*)_Head = _Head;
		*(int*)((nint)_Head + 4) = _Head;
		*(int*)((nint)_this + 4) = 0;
		while (_Pnode != _Head)
		{
			int _Pnext = *(int*)_Pnode;
			FreeBlock((uint)_Pnode);
			_Pnode = _Pnext;
		}
	}

	internal static unsafe void FreeListHead(std.fo* _this)
	{
		FreeBlock((uint)(*(int*)_this));
	}

	internal static unsafe void TidyByteBuffer(std.om* _this)
	{
		int _First = *(int*)_this;
		if (_First != 0)
		{
			delete((void*)_First, (uint)(*(int*)((nint)_this + 8) - _First));
			*(int*)_this = 0;
			*(int*)((nint)_this + 4) = 0;
			*(int*)((nint)_this + 8) = 0;
		}
	}

	internal static unsafe void Deallocate(uint _Ptr, int _Count)
	{
		delete((void*)_Ptr, (uint)_Count);
	}

	internal static unsafe void DestroyData(Wrappers.mz.na* _this)
	{
	}

	internal static unsafe void DestroyData(Wrappers.mw.mx* _this)
	{
	}

	internal static unsafe void DestroyData(Wrappers.nk.nl* _this)
	{
	}

	internal static unsafe void DestroyData(Wrappers.ne.nf* _this)
	{
	}

	internal static unsafe void DestroySparkDriverSettings(SparkDriverSettings* _this)
	{
	}

	internal static unsafe void DestroyDeviceSettings(Device.DeviceSettings* _this)
	{
	}

	internal static unsafe void EndWeightRead(NciEcrUnmanagedWrapper* _this)
	{
	}

	/// <summary>
	/// Exchanges two 520-byte records in place, one 4-byte word at a time, 130 words in all.
	/// </summary>
	internal static unsafe void SwapChequeSales(Protocol.ChequeSale* _Left, Protocol.ChequeSale* _Right)
	{
		int _Word;
		for (int _Idx = 0; _Idx < 520; _Idx = _Idx + 4)
		{
			_Word = *(int*)((nint)_Left + _Idx);
			*(int*)((nint)_Left + _Idx) = *(int*)((nint)_Right + _Idx);
			*(int*)((nint)_Right + _Idx) = _Word;
		}
	}

	/// <summary>
	/// Finds the next run of separator characters in [_Begin, _End). The set is read from the first
	/// word as a zero-terminated string, so '\0' cannot be a separator. It returns the range of the
	/// first separator; when the word at offset 4 is non-zero, the range also covers the separators
	/// right after it. With no separator, the result is the empty range at _End. Example: "a,,b"
	/// with set "," gives both commas with the flag set and only the first without it.
	/// </summary>
	internal static unsafe boost.hh* FindSeparators(boost.algorithm.detail.gf* _this, boost.hh* result, std.du _Begin, std.du _End)
	{
		char* _First = *(char**)&_Begin;
		char* _Last = *(char**)&_End;
		char* _Set = *(char**)_this;
		char* _Found = _First;
		char* _Tokenend;
		char* _Pset;
		while (_Found != _Last)
		{
			_Pset = _Set;
			while (*_Pset != '\0' && *_Pset != *_Found)
			{
				_Pset = _Pset + 1;
			}
			if (*_Pset != '\0')
			{
				break;
			}
			_Found = _Found + 1;
		}
		if (_Found == _Last)
		{
			*(int*)result = (int)_Last;
			*(int*)((nint)result + 4) = (int)_Last;
			return result;
		}
		_Tokenend = _Found + 1;
		if (*(int*)((nint)_this + 4) != 0)
		{
			while (_Tokenend != _Last)
			{
				_Pset = _Set;
				while (*_Pset != '\0' && *_Pset != *_Tokenend)
				{
					_Pset = _Pset + 1;
				}
				if (*_Pset == '\0')
				{
					break;
				}
				_Tokenend = _Tokenend + 1;
			}
		}
		*(int*)result = (int)_Found;
		*(int*)((nint)result + 4) = (int)_Tokenend;
		return result;
	}

	/// <summary>
	/// Ranges are equal only when their byte lengths match and every character matches in order, so
	/// two empty ranges compare equal.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool RangesEqual(boost.hh* _Left, boost.hh* _Right)
	{
		char* _Lfirst = *(char**)_Left;
		char* _Llast = *(char**)((nint)_Left + 4);
		char* _Rfirst = *(char**)_Right;
		char* _Rlast = *(char**)((nint)_Right + 4);
		if ((nint)_Llast - (nint)_Lfirst != (nint)_Rlast - (nint)_Rfirst)
		{
			return false;
		}
		while (_Lfirst != _Llast)
		{
			if (*_Lfirst != *_Rfirst)
			{
				return false;
			}
			_Lfirst = _Lfirst + 1;
			_Rfirst = _Rfirst + 1;
		}
		return true;
	}
}
