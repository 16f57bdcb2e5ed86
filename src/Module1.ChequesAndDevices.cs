/*
 * Helpers that work on native records in raw memory, read and written at fixed byte offsets.
 * Cheque sale records of 520 bytes are move-assigned field by field, and heap and median helpers
 * order them by the string at offset 56, moving records only through AssignChequeSale and
 * SwapChequeSales. Tree, list and owned-pointer helpers tidy contained strings and delete nodes
 * with their exact byte sizes; tree walks stop at the head sentinel that the head builders mark.
 * Device slots keep a GCHandle in their first word and are used in the order: allocate with a null
 * target, set, get, then free, which zeroes the word. Rounding and baud-rate mapping are plain
 * value conversions.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using Brarovo.CashServer.Devices.CashRegisters.PosnetThermal;
using Brarovo.CashServer.PowerManagement.POSDevices;
using Brarovo.CashServer.PowerManagement.POSDevices.TransportProtocol;
using Brarovo.CashServer.ScaleManagement.CASScale;

internal partial class Module1
{
	/// <summary>
	/// Frees one 24-byte list node. The item sits at node offset 16 and holds a BSTR in its word at
	/// offset 4. That BSTR is released with SysFreeString and its word cleared before the node is
	/// deleted. A zero word skips only the string release, never the node delete.
	/// </summary>
	internal static unsafe void FreeBstrListNode(std.zg* _Al, std.yx* _Ptr)
	{
		std.xi* _Pitem;
		int* _Pbstr;
		uint _Pstart;
		_Pitem = (std.xi*)((nint)_Ptr + 16);
		_Pbstr = (int*)((nint)_Pitem + 4);
		_Pstart = (uint)*_Pbstr;
		if (_Pstart != 0u)
		{
			SysFreeString(_Pstart);
			*_Pbstr = 0;
		}
		delete((void*)_Ptr, 24u);
	}

	/// <summary>
	/// Frees a 48-byte map node after DestroyMapValue tidies the value stored at offset 16. The
	/// flag 0 passed there keeps DestroyMapValue from deleting that inner address as a separate
	/// block.
	/// </summary>
	internal static unsafe void FreeMapNode(std.po* _Al, std.pf* _Ptr)
	{
		DestroyMapValue((std.ow*)((nint)_Ptr + 16), 0u);
		delete((void*)_Ptr, 48u);
	}

	/// <summary>
	/// Move-assigns one 520-byte cheque sale record from _Right into _this field by field and
	/// returns _this. Each string field is emptied with TidyString and then takes over the source's
	/// storage through MoveString, which leaves the source string empty. The pointer comparison
	/// skips a field only when both records are the same object. Plain numbers and flags are
	/// copied, nested records go through their own assign helpers, and the fiscal tag block at
	/// offset 504 is moved last. The string at offset 56 is the key that the heap and median
	/// helpers compare.
	/// </summary>
	internal static unsafe Protocol.ChequeSale* AssignChequeSale(Protocol.ChequeSale* _this, Protocol.ChequeSale* _Right)
	{
		std.at* _Left;
		std.at* _Other;
		_Left = (std.at*)((nint)_this + 8);
		_Other = (std.at*)((nint)_Right + 8);
		if (_Left != _Other)
		{
			TidyString(_Left);
			MoveString(_Left, _Other);
		}
		_Left = (std.at*)((nint)_this + 32);
		_Other = (std.at*)((nint)_Right + 32);
		if (_Left != _Other)
		{
			TidyString(_Left);
			MoveString(_Left, _Other);
		}
		_Left = (std.at*)((nint)_this + 56);
		_Other = (std.at*)((nint)_Right + 56);
		if (_Left != _Other)
		{
			TidyString(_Left);
			MoveString(_Left, _Other);
		}
		*(double*)((nint)_this + 80) = *(double*)((nint)_Right + 80);
		*(double*)((nint)_this + 88) = *(double*)((nint)_Right + 88);
		*(int*)((nint)_this + 96) = *(int*)((nint)_Right + 96);
		*(byte*)((nint)_this + 100) = *(byte*)((nint)_Right + 100);
		_Left = (std.at*)((nint)_this + 104);
		_Other = (std.at*)((nint)_Right + 104);
		if (_Left != _Other)
		{
			TidyString(_Left);
			MoveString(_Left, _Other);
		}
		*(double*)((nint)_this + 128) = *(double*)((nint)_Right + 128);
		*(double*)((nint)_this + 136) = *(double*)((nint)_Right + 136);
		*(double*)((nint)_this + 144) = *(double*)((nint)_Right + 144);
		*(double*)((nint)_this + 152) = *(double*)((nint)_Right + 152);
		*(double*)((nint)_this + 160) = *(double*)((nint)_Right + 160);
		*(double*)((nint)_this + 168) = *(double*)((nint)_Right + 168);
		_Left = (std.at*)((nint)_this + 176);
		_Other = (std.at*)((nint)_Right + 176);
		if (_Left != _Other)
		{
			TidyString(_Left);
			MoveString(_Left, _Other);
		}
		_Left = (std.at*)((nint)_this + 200);
		_Other = (std.at*)((nint)_Right + 200);
		if (_Left != _Other)
		{
			TidyString(_Left);
			MoveString(_Left, _Other);
		}
		*(byte*)((nint)_this + 224) = *(byte*)((nint)_Right + 224);
		_Left = (std.at*)((nint)_this + 228);
		_Other = (std.at*)((nint)_Right + 228);
		if (_Left != _Other)
		{
			TidyString(_Left);
			MoveString(_Left, _Other);
		}
		_Left = (std.at*)((nint)_this + 252);
		_Other = (std.at*)((nint)_Right + 252);
		if (_Left != _Other)
		{
			TidyString(_Left);
			MoveString(_Left, _Other);
		}
		_Left = (std.at*)((nint)_this + 276);
		_Other = (std.at*)((nint)_Right + 276);
		if (_Left != _Other)
		{
			TidyString(_Left);
			MoveString(_Left, _Other);
		}
		// The nested record spans the 80 bytes from offset 300 up to the next string at 380. Its
		// strings move the same way, and its trailing int is copied.
		AssignContractor((Protocol.Contractor*)((nint)_this + 300), (Protocol.Contractor*)((nint)_Right + 300));
		_Left = (std.at*)((nint)_this + 380);
		_Other = (std.at*)((nint)_Right + 380);
		if (_Left != _Other)
		{
			TidyString(_Left);
			MoveString(_Left, _Other);
		}
		AssignFfd12ChequeSaleData((Protocol.Ffd12ChequeSaleData*)((nint)_this + 404), (Protocol.Ffd12ChequeSaleData*)((nint)_Right + 404));
		*(int*)((nint)_this + 456) = *(int*)((nint)_Right + 456);
		AssignUkraineChequeSaleData((Protocol.UkraineChequeSaleData*)((nint)_this + 460), (Protocol.UkraineChequeSaleData*)((nint)_Right + 460));
		*(byte*)((nint)_this + 500) = *(byte*)((nint)_Right + 500);
		// The source's three words are taken over and then zeroed, so _Right ends with an empty
		// tag block and only _this owns the storage.
		MoveAssignFiscalTags((std.ss*)((nint)_this + 504), (std.ss*)((nint)_Right + 504));
		return _this;
	}

	/// <summary>
	/// Moves the three strings at offsets 4, 28 and 52 with the same tidy-then-move steps as
	/// AssignChequeSale, then copies the int at offset 76.
	/// </summary>
	internal static unsafe Protocol.Contractor* AssignContractor(Protocol.Contractor* _this, Protocol.Contractor* _Right)
	{
		std.at* _Left;
		std.at* _Other;
		_Left = (std.at*)((nint)_this + 4);
		_Other = (std.at*)((nint)_Right + 4);
		if (_Left != _Other)
		{
			TidyString(_Left);
			MoveString(_Left, _Other);
		}
		_Left = (std.at*)((nint)_this + 28);
		_Other = (std.at*)((nint)_Right + 28);
		if (_Left != _Other)
		{
			TidyString(_Left);
			MoveString(_Left, _Other);
		}
		_Left = (std.at*)((nint)_this + 52);
		_Other = (std.at*)((nint)_Right + 52);
		if (_Left != _Other)
		{
			TidyString(_Left);
			MoveString(_Left, _Other);
		}
		*(int*)((nint)_this + 76) = *(int*)((nint)_Right + 76);
		return _this;
	}

	/// <summary>
	/// Moves the one string at offset 4, then copies the scalar fields from offset 28 through 44 as
	/// plain values.
	/// </summary>
	internal static unsafe Protocol.Ffd12ChequeSaleData* AssignFfd12ChequeSaleData(Protocol.Ffd12ChequeSaleData* _this, Protocol.Ffd12ChequeSaleData* _Right)
	{
		std.at* _Left = (std.at*)((nint)_this + 4);
		std.at* _Other = (std.at*)((nint)_Right + 4);
		if (_Left != _Other)
		{
			TidyString(_Left);
			MoveString(_Left, _Other);
		}
		*(int*)((nint)_this + 28) = *(int*)((nint)_Right + 28);
		*(byte*)((nint)_this + 32) = *(byte*)((nint)_Right + 32);
		*(int*)((nint)_this + 36) = *(int*)((nint)_Right + 36);
		*(int*)((nint)_this + 40) = *(int*)((nint)_Right + 40);
		*(int*)((nint)_this + 44) = *(int*)((nint)_Right + 44);
		return _this;
	}

	/// <summary>
	/// Moves the string block at offset 4 as a whole through MoveAssignStrings, which frees this
	/// side's strings first. Then it moves the single string at offset 16.
	/// </summary>
	internal static unsafe Protocol.UkraineChequeSaleData* AssignUkraineChequeSaleData(Protocol.UkraineChequeSaleData* _this, Protocol.UkraineChequeSaleData* _Right)
	{
		MoveAssignStrings((std.fb*)((nint)_this + 4), (std.fb*)((nint)_Right + 4));
		std.at* _Left = (std.at*)((nint)_this + 16);
		std.at* _Other = (std.at*)((nint)_Right + 16);
		if (_Left != _Other)
		{
			TidyString(_Left);
			MoveString(_Left, _Other);
		}
		return _this;
	}

	/// <summary>
	/// Walks the elements from the first word up to the second in 56-byte steps.
	/// DestroyPaymentTypeInfo with flag 0 frees nothing, so the block itself is not released here.
	/// </summary>
	internal static unsafe void DestroyPaymentTypeInfos(std.aax* _this)
	{
		Protocol.FiscalRegisterPaymentTypeInfo* _First;
		Protocol.FiscalRegisterPaymentTypeInfo* _Last;
		_Last = *(Protocol.FiscalRegisterPaymentTypeInfo**)((nint)_this + 4);
		for (_First = *(Protocol.FiscalRegisterPaymentTypeInfo**)_this; _First != _Last; _First = (Protocol.FiscalRegisterPaymentTypeInfo*)((nint)_First + 56))
		{
			DestroyPaymentTypeInfo(_First, 0u);
		}
	}

	/// <summary>
	/// Runs DestroyData on the 48-byte object whose pointer is held in the first word, then deletes
	/// it. A null word makes this a no-op.
	/// </summary>
	internal static unsafe void DeleteWrapperImpl(std.re* _this)
	{
		Wrappers.ne.nf* _Ptr;
		_Ptr = *(Wrappers.ne.nf**)_this;
		if (_Ptr != null)
		{
			DestroyData(_Ptr);
			delete((void*)_Ptr, 48u);
		}
	}

	/// <summary>
	/// Move-assigns a three-word block (start, end, capacity end). TidyFiscalTagVector frees this
	/// side's storage first. Then the source's three words are taken over and zeroed, so only one
	/// block owns the storage. The self check is needed: without it, the tidy step would free the
	/// very data being assigned.
	/// </summary>
	internal static unsafe std.ss* MoveAssignFiscalTags(std.ss* _this, std.ss* _Right)
	{
		if (_this == _Right)
		{
			return _this;
		}
		TidyFiscalTagVector(_this);
		*(int*)_this = *(int*)_Right;
		*(int*)((nint)_this + 4) = *(int*)((nint)_Right + 4);
		*(int*)((nint)_this + 8) = *(int*)((nint)_Right + 8);
		*(int*)_Right = 0;
		*(int*)((nint)_Right + 4) = 0;
		*(int*)((nint)_Right + 8) = 0;
		return _this;
	}

	/// <summary>
	/// Move-constructs by reading each of the source's three words, zeroing it, and storing it in
	/// _this. Nothing is freed, because _this holds no storage yet.
	/// </summary>
	internal static unsafe std.ss* MoveConstructFiscalTags(std.ss* _this, std.ss* _Right)
	{
		Protocol.FiscalTag* _last;
		Protocol.FiscalTag* _end;
		Protocol.FiscalTag* _first;
		_last = *(Protocol.FiscalTag**)((nint)_Right + 8);
		*(int*)((nint)_Right + 8) = 0;
		_end = *(Protocol.FiscalTag**)((nint)_Right + 4);
		*(int*)((nint)_Right + 4) = 0;
		_first = *(Protocol.FiscalTag**)_Right;
		*(int*)_Right = 0;
		*(Protocol.FiscalTag**)_this = _first;
		*(Protocol.FiscalTag**)((nint)_this + 4) = _end;
		*(Protocol.FiscalTag**)((nint)_this + 8) = _last;
		return _this;
	}

	/// <summary>
	/// Follows the same move-assignment steps as MoveAssignFiscalTags, except that TidyStringVector
	/// also empties each string before freeing the block.
	/// </summary>
	internal static unsafe std.fb* MoveAssignStrings(std.fb* _this, std.fb* _Right)
	{
		if (_this == _Right)
		{
			return _this;
		}
		TidyStringVector(_this);
		*(int*)_this = *(int*)_Right;
		*(int*)((nint)_this + 4) = *(int*)((nint)_Right + 4);
		*(int*)((nint)_this + 8) = *(int*)((nint)_Right + 8);
		*(int*)_Right = 0;
		*(int*)((nint)_Right + 4) = 0;
		*(int*)((nint)_Right + 8) = 0;
		return _this;
	}

	/// <summary>
	/// Follows the same move-construction as MoveConstructFiscalTags. The string objects stay where
	/// they are; only the three words change owner.
	/// </summary>
	internal static unsafe std.fb* MoveConstructStrings(std.fb* _this, std.fb* _Right)
	{
		std.at* _last;
		std.at* _end;
		std.at* _first;
		_last = *(std.at**)((nint)_Right + 8);
		*(int*)((nint)_Right + 8) = 0;
		_end = *(std.at**)((nint)_Right + 4);
		*(int*)((nint)_Right + 4) = 0;
		_first = *(std.at**)_Right;
		*(int*)_Right = 0;
		*(std.at**)_this = _first;
		*(std.at**)((nint)_this + 4) = _end;
		*(std.at**)((nint)_this + 8) = _last;
		return _this;
	}

	/// <summary>
	/// Allocates raw storage for _Count 56-byte records without constructing them. The limit keeps
	/// _Count*56 inside uint: 76695844*56 = 4294967264. Requests of 4096 bytes or more go through
	/// AllocateLargeBlock and smaller ones through new. Zero bytes yield null, so a count of 0
	/// allocates nothing.
	/// </summary>
	internal static unsafe Protocol.FiscalRegisterPaymentTypeInfo* AllocatePaymentTypeInfos(std.ta* _this, uint _Count)
	{
		void* _Ptr;
		uint _Bytes;
		if (_Count > 76695844u)
		{
			ThrowLengthError();
		}
		_Bytes = _Count * 56u;
		_Ptr = _Bytes >= 4096u ? AllocateLargeBlock(_Bytes) : (_Bytes != 0u ? @new(_Bytes) : null);
		return (Protocol.FiscalRegisterPaymentTypeInfo*)_Ptr;
	}

	internal static unsafe void DestroyPaymentAttributes(std.rd* _this)
	{
	}

	/// <summary>
	/// Sifts a hole at _Hole down a heap of _Bottom 520-byte records, always moving up the child
	/// whose key string at offset 56 compares larger. PushChequeSaleHeap then places _Val on the
	/// way back up toward _Top, so larger keys sit above smaller ones.
	/// </summary>
	internal static unsafe void AdjustChequeSaleHeap(Protocol.ChequeSale* _First, int _Hole, int _Bottom, Protocol.ChequeSale* _Val, o.__l43.xt _Pred)
	{
		int _Idx;
		int _MaxNonLeaf;
		Protocol.ChequeSale* _Ptr;
		int _Top;
		_Top = _Hole;
		_Idx = _Hole;
		// Nodes at this index or above have at most one child. Example: _Bottom 6 gives 2, and
		// node 2 has only child 5.
		_MaxNonLeaf = _Bottom - 1 >> 1;
		while (_Idx < _MaxNonLeaf)
		{
			// _Idx becomes the right child. _Ptr - 464 is the key at offset 56 of the record just
			// before it, the left child (520 - 56 = 464).
			_Idx = _Idx * 2 + 2;
			_Ptr = (Protocol.ChequeSale*)((nint)_First + _Idx * 520);
			if (CompareStrings((std.at*)((nint)_Ptr - 464), (std.at*)((nint)_Ptr + 56)) > 0)
			{
				// The left child wins only when its key is greater; on equal keys the right child
				// is kept.
				_Idx = _Idx - 1;
			}
			AssignChequeSale((Protocol.ChequeSale*)(_Hole * 520 + (nint)_First), (Protocol.ChequeSale*)(_Idx * 520 + (nint)_First));
			_Hole = _Idx;
		}
		// With an even _Bottom, the last non-leaf has a lone left child at _Bottom - 1 that the
		// loop never reaches, so it is moved up here. Example: _Bottom 6 with the hole at 2 moves
		// record 5 into slot 2.
		if (_Idx == _MaxNonLeaf && _Bottom % 2 == 0)
		{
			AssignChequeSale((Protocol.ChequeSale*)(_Hole * 520 + (nint)_First), (Protocol.ChequeSale*)((nint)_First + _Bottom * 520 - 520));
			_Hole = _Bottom - 1;
		}
		// The records above were only copied into holes, so _Val must be a separate record. It is
		// written once, into its final slot.
		PushChequeSaleHeap(_First, _Hole, _Top, _Val, _Pred);
	}

	/// <summary>
	/// Arranges sample records so that _Mid holds a median key. _Last is the final element itself,
	/// not one past it. Up to 40 elements, one median of first, middle and last is used. Above 40,
	/// a median of three medians is taken, with samples _Delta2 = (_Count + 1) / 8 apart. Example:
	/// _Count 80 gives _Delta2 10, so the triples are (0, 10, 20), (mid-10, mid, mid+10), (last-20,
	/// last-10, last), then (10, mid, last-10).
	/// </summary>
	internal static unsafe void GuessChequeSaleMedian(Protocol.ChequeSale* _First, Protocol.ChequeSale* _Mid, Protocol.ChequeSale* _Last, o.__l43.xt _Pred)
	{
		int _D;
		Protocol.ChequeSale* _Hi1;
		int _Delta;
		int _Delta2;
		int _Count = (int)(((nint)_Last - (nint)_First) / 520);
		if (40 < _Count)
		{
			_Delta2 = _Count + 1 >> 3;
			_Delta = (_Delta2 << 1) * 520;
			_D = _Delta2 * 520;
			MedianOfThreeChequeSales(_First, (Protocol.ChequeSale*)((nint)_First + _D), (Protocol.ChequeSale*)(_Delta + (nint)_First), _Pred);
			MedianOfThreeChequeSales((Protocol.ChequeSale*)((nint)_Mid - _D), _Mid, (Protocol.ChequeSale*)(_D + (nint)_Mid), _Pred);
			_Hi1 = (Protocol.ChequeSale*)((nint)_Last - _D);
			MedianOfThreeChequeSales((Protocol.ChequeSale*)((nint)_Last - _Delta), _Hi1, _Last, _Pred);
			MedianOfThreeChequeSales((Protocol.ChequeSale*)((nint)_First + _D), _Mid, _Hi1, _Pred);
		}
		else
		{
			MedianOfThreeChequeSales(_First, _Mid, _Last, _Pred);
		}
	}

	/// <summary>
	/// Performs the same sift-down as the overload above; only the predicate type passed through to
	/// PushChequeSaleHeap differs.
	/// </summary>
	internal static unsafe void AdjustChequeSaleHeap(Protocol.ChequeSale* _First, int _Hole, int _Bottom, Protocol.ChequeSale* _Val, l.__l2.xu _Pred)
	{
		int _Idx;
		int _MaxNonLeaf;
		Protocol.ChequeSale* _Ptr;
		int _Top;
		_Top = _Hole;
		_Idx = _Hole;
		_MaxNonLeaf = _Bottom - 1 >> 1;
		while (_Idx < _MaxNonLeaf)
		{
			_Idx = _Idx * 2 + 2;
			_Ptr = (Protocol.ChequeSale*)((nint)_First + _Idx * 520);
			if (CompareStrings((std.at*)((nint)_Ptr - 464), (std.at*)((nint)_Ptr + 56)) > 0)
			{
				_Idx = _Idx - 1;
			}
			AssignChequeSale((Protocol.ChequeSale*)(_Hole * 520 + (nint)_First), (Protocol.ChequeSale*)(_Idx * 520 + (nint)_First));
			_Hole = _Idx;
		}
		if (_Idx == _MaxNonLeaf && _Bottom % 2 == 0)
		{
			AssignChequeSale((Protocol.ChequeSale*)(_Hole * 520 + (nint)_First), (Protocol.ChequeSale*)((nint)_First + _Bottom * 520 - 520));
			_Hole = _Bottom - 1;
		}
		PushChequeSaleHeap(_First, _Hole, _Top, _Val, _Pred);
	}

	/// <summary>
	/// Performs the same median selection as the overload above, for the other predicate type.
	/// </summary>
	internal static unsafe void GuessChequeSaleMedian(Protocol.ChequeSale* _First, Protocol.ChequeSale* _Mid, Protocol.ChequeSale* _Last, l.__l2.xu _Pred)
	{
		int _D;
		Protocol.ChequeSale* _Hi1;
		int _Delta;
		int _Delta2;
		int _Count = (int)(((nint)_Last - (nint)_First) / 520);
		if (40 < _Count)
		{
			_Delta2 = _Count + 1 >> 3;
			_Delta = (_Delta2 << 1) * 520;
			_D = _Delta2 * 520;
			MedianOfThreeChequeSales(_First, (Protocol.ChequeSale*)((nint)_First + _D), (Protocol.ChequeSale*)(_Delta + (nint)_First), _Pred);
			MedianOfThreeChequeSales((Protocol.ChequeSale*)((nint)_Mid - _D), _Mid, (Protocol.ChequeSale*)(_D + (nint)_Mid), _Pred);
			_Hi1 = (Protocol.ChequeSale*)((nint)_Last - _D);
			MedianOfThreeChequeSales((Protocol.ChequeSale*)((nint)_Last - _Delta), _Hi1, _Last, _Pred);
			MedianOfThreeChequeSales((Protocol.ChequeSale*)((nint)_First + _D), _Mid, _Hi1, _Pred);
		}
		else
		{
			MedianOfThreeChequeSales(_First, _Mid, _Last, _Pred);
		}
	}

	/// <summary>
	/// Frees a whole subtree. It recurses into the right link at offset 8, follows the left link at
	/// offset 0 in the loop, and stops at any node whose byte at offset 13 is set, the mark the
	/// head sentinel carries. Each node's left link is read before the node is freed.
	/// </summary>
	internal static unsafe void EraseMapTree(std.pg* _this, std.po* _Al, std.pf* _Rootnode)
	{
		std.pf* _Node;
		while (*(sbyte*)((nint)_Rootnode + 13) == 0)
		{
			EraseMapTree(_this, _Al, *(std.pf**)((nint)_Rootnode + 8));
			_Node = _Rootnode;
			_Rootnode = *(std.pf**)_Rootnode;
			FreeMapNode(_Al, _Node);
		}
	}

	/// <summary>
	/// Copies the single node-pointer word of another iterator.
	/// </summary>
	internal static unsafe std.qv* AssignTreeIterator(std.qv* _this, std.qv* _Right)
	{
		*(int*)_this = *(int*)_Right;
		return _this;
	}

	/// <summary>
	/// Moves _Val up from _Hole toward _Top. Each parent at (_Hole - 1) / 2 whose key is smaller
	/// than _Val's key moves down into the hole. Example: hole 5 checks parent 2, then parent 0.
	/// The walk ends at _Top or at the first parent whose key is equal or greater.
	/// </summary>
	internal static unsafe void PushChequeSaleHeap(Protocol.ChequeSale* _First, int _Hole, int _Top, Protocol.ChequeSale* _Val, o.__l43.xt _Pred)
	{
		int _Idx;
		Protocol.ChequeSale* _Ptr;
		std.at* _ValKey = (std.at*)((nint)_Val + 56);
		for (_Idx = _Hole - 1 >> 1; _Top < _Hole; _Idx = _Idx - 1 >> 1)
		{
			_Ptr = (Protocol.ChequeSale*)((nint)_First + _Idx * 520);
			if (CompareStrings(_ValKey, (std.at*)((nint)_Ptr + 56)) <= 0)
			{
				break;
			}
			AssignChequeSale((Protocol.ChequeSale*)(_Hole * 520 + (nint)_First), _Ptr);
			_Hole = _Idx;
		}
		// _Val lands in the last hole reached, which is still _Hole itself when no parent moved.
		AssignChequeSale((Protocol.ChequeSale*)(_Hole * 520 + (nint)_First), _Val);
	}

	/// <summary>
	/// Orders three records by their key at offset 56 so that _Mid ends up holding the median.
	/// _FirstKey stays valid after swaps because SwapChequeSales exchanges the records' bytes in
	/// place. Example: keys C, A, B become A, C, B after the first swap and A, B, C after the
	/// second; the third check then finds A not above B.
	/// </summary>
	internal static unsafe void MedianOfThreeChequeSales(Protocol.ChequeSale* _First, Protocol.ChequeSale* _Mid, Protocol.ChequeSale* _Last, o.__l43.xt _Pred)
	{
		std.at* _FirstKey = (std.at*)((nint)_First + 56);
		if (CompareStrings(_FirstKey, (std.at*)((nint)_Mid + 56)) > 0)
		{
			SwapChequeSales(_Mid, _First);
		}
		if (CompareStrings((std.at*)((nint)_Mid + 56), (std.at*)((nint)_Last + 56)) > 0)
		{
			SwapChequeSales(_Last, _Mid);
			if (CompareStrings(_FirstKey, (std.at*)((nint)_Mid + 56)) > 0)
			{
				SwapChequeSales(_Mid, _First);
			}
		}
	}

	/// <summary>
	/// Performs the same sift-up as the overload above, for the other predicate type.
	/// </summary>
	internal static unsafe void PushChequeSaleHeap(Protocol.ChequeSale* _First, int _Hole, int _Top, Protocol.ChequeSale* _Val, l.__l2.xu _Pred)
	{
		int _Idx;
		Protocol.ChequeSale* _Ptr;
		std.at* _ValKey = (std.at*)((nint)_Val + 56);
		for (_Idx = _Hole - 1 >> 1; _Top < _Hole; _Idx = _Idx - 1 >> 1)
		{
			_Ptr = (Protocol.ChequeSale*)((nint)_First + _Idx * 520);
			if (CompareStrings(_ValKey, (std.at*)((nint)_Ptr + 56)) <= 0)
			{
				break;
			}
			AssignChequeSale((Protocol.ChequeSale*)(_Hole * 520 + (nint)_First), _Ptr);
			_Hole = _Idx;
		}
		AssignChequeSale((Protocol.ChequeSale*)(_Hole * 520 + (nint)_First), _Val);
	}

	/// <summary>
	/// Performs the same three-way ordering as the overload above, for the other predicate type.
	/// </summary>
	internal static unsafe void MedianOfThreeChequeSales(Protocol.ChequeSale* _First, Protocol.ChequeSale* _Mid, Protocol.ChequeSale* _Last, l.__l2.xu _Pred)
	{
		std.at* _FirstKey = (std.at*)((nint)_First + 56);
		if (CompareStrings(_FirstKey, (std.at*)((nint)_Mid + 56)) > 0)
		{
			SwapChequeSales(_Mid, _First);
		}
		if (CompareStrings((std.at*)((nint)_Mid + 56), (std.at*)((nint)_Last + 56)) > 0)
		{
			SwapChequeSales(_Last, _Mid);
			if (CompareStrings(_FirstKey, (std.at*)((nint)_Mid + 56)) > 0)
			{
				SwapChequeSales(_Mid, _First);
			}
		}
	}

	/// <summary>
	/// Rounds half away from zero to the given number of decimal places. It scales by 10^digits,
	/// adds or subtracts 0.5, truncates through the int cast and scales back. Example: 1.236 with 2
	/// digits gives 123.6, then 124.1, then 124, then 1.24; -1.236 gives -1.24. The scaled value
	/// must fit in an int.
	/// </summary>
	internal static double RoundToDigits(double Val, uint digits)
	{
		double _Retval;
		double _Scalefactor = 1d;
		for (uint _Ndigit = digits; _Ndigit != 0u; _Ndigit--)
		{
			_Scalefactor = _Scalefactor * 10d;
		}
		double _Scaled = _Scalefactor * Val;
		_Retval = _Scaled >= 0d ? _Scaled + 0.5 : _Scaled - 0.5;
		return (int)_Retval / _Scalefactor;
	}

	/// <summary>
	/// Erases every node and then the head of the tree whose head pointer is this object's first
	/// word.
	/// </summary>
	internal static unsafe void ReleaseNodeTree(std.abo* _this)
	{
		EraseNodeTreeAndHead((std.abz*)_this, (std.acc*)_this);
	}

	/// <summary>
	/// Frees the block held at offset 4 only when that word is non-zero.
	/// </summary>
	internal static unsafe void FreeStorage(std.abn* _this)
	{
		uint _Pstart;
		_Pstart = (uint)*(int*)((nint)_this + 4);
		if (_Pstart != 0u)
		{
			FreeBlock(_Pstart);
		}
	}

	/// <summary>
	/// Returns the managed object targeted by the GCHandle stored in the slot's first word. The
	/// word must still hold the handle from AllocPosnetThermalHandle, not the zero left by
	/// FreePosnetThermalHandle. An unset slot yields null.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe PosnetThermalImpl GetPosnetThermal(PosnetThermalHandle* _this)
	{
		IntPtr handle;
		handle = new IntPtr(*(int*)_this);
		GCHandle gCHandle = GCHandle.FromIntPtr(handle);
		return (PosnetThermalImpl)gCHandle.Target;
	}

	/// <summary>
	/// Retargets the existing GCHandle to t. No new handle is allocated, so the slot's word stays
	/// the same.
	/// </summary>
	[SecurityCritical, DebuggerStepThrough]
	internal static unsafe PosnetThermalHandle* SetPosnetThermal(PosnetThermalHandle* _this, PosnetThermalImpl t)
	{
		IntPtr handle;
		handle = new IntPtr(*(int*)_this);
		GCHandle gCHandle = GCHandle.FromIntPtr(handle);
		gCHandle.Target = t;
		return _this;
	}

	/// <summary>
	/// Frees the GCHandle and zeroes the word, ending the slot's lifetime; Get and Set must not
	/// follow on this slot.
	/// </summary>
	[SecurityCritical, DebuggerStepThrough]
	internal static unsafe void FreePosnetThermalHandle(PosnetThermalHandle* _this)
	{
		IntPtr handle;
		handle = new IntPtr(*(int*)_this);
		GCHandle gCHandle = GCHandle.FromIntPtr(handle);
		gCHandle.Free();
		*(int*)_this = 0;
	}

	/// <summary>
	/// Allocates a GCHandle with a null target and stores it in the first word; SetPosnetThermal
	/// fills in the target later. Each slot needs one matching FreePosnetThermalHandle.
	/// </summary>
	[SecuritySafeCritical, DebuggerStepThrough]
	internal static unsafe PosnetThermalHandle* AllocPosnetThermalHandle(PosnetThermalHandle* _this)
	{
		IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
		*(void**)_this = handle.ToPointer();
		return _this;
	}

	/// <summary>
	/// Empties the tree but keeps its head. It erases from the root at head offset 4, links the
	/// head's three words back to itself and zeroes the size word at offset 4 of the tree object.
	/// This matches the empty state that CreateNodeTreeHead builds.
	/// </summary>
	internal static unsafe void ClearNodeTree(std.abu* _this)
	{
		std.aby* _Head;
		_Head = *(std.aby**)_this;
		EraseNodeTree((std.abz*)_this, (std.acc*)_this, *(std.aby**)((nint)_Head + 4));
		*(std.aby**)((nint)_Head + 4) = _Head;
		*(std.aby**)_Head = _Head;
		*(std.aby**)((nint)_Head + 8) = _Head;
		*(int*)((nint)_this + 4) = 0;
	}

	internal static unsafe std.aca* InitNodeTreeIterator(std.aca* _this, std.aby* _Pnode, std.abz* _Plist)
	{
		*(std.aby**)_this = _Pnode;
		return _this;
	}

	/// <summary>
	/// Creates the tree's self-linked head sentinel and stores it in the first word.
	/// </summary>
	internal static unsafe void InitNodeTree(std.abu* _this)
	{
		*(std.aby**)_this = CreateNodeTreeHead((std.acc*)_this);
	}

	/// <summary>
	/// Uses the same erase order as EraseMapTree, but deletes each node directly as a 32-byte block
	/// with no per-value cleanup.
	/// </summary>
	internal static unsafe void EraseNodeTree(std.abz* _this, std.acc* _Al, std.aby* _Rootnode)
	{
		std.aby* _Node;
		while (*(sbyte*)((nint)_Rootnode + 13) == 0)
		{
			EraseNodeTree(_this, _Al, *(std.aby**)((nint)_Rootnode + 8));
			_Node = _Rootnode;
			_Rootnode = *(std.aby**)_Rootnode;
			delete((void*)_Node, 32u);
		}
	}

	/// <summary>
	/// Zeroes both words of the pair.
	/// </summary>
	internal static unsafe std.acg* InitEmptyPair(std.acg* _this, std._One_then_variadic_args_t _Tag, std.acd* _Val1, std._Zero_then_variadic_args_t* _Dummy1)
	{
		*(int*)_this = 0;
		*(int*)((nint)_this + 4) = 0;
		return _this;
	}

	/// <summary>
	/// Builds the head sentinel for a tree of 44-byte nodes: its three link words point to itself,
	/// and bytes 12 and 13 are set to 1. Erase loops stop at any node with byte 13 set, so in an
	/// empty tree the root word names the head itself and the erase ends at once.
	/// </summary>
	internal static unsafe std.abw* CreateWideTreeHead(std.acb* _Al)
	{
		std.abw* _Head = AllocateWideTreeNodes(_Al, 1u);
		*(std.abw**)_Head = _Head;
		*(std.abw**)((nint)_Head + 4) = _Head;
		*(std.abw**)((nint)_Head + 8) = _Head;
		*(sbyte*)((nint)_Head + 12) = 1;
		*(sbyte*)((nint)_Head + 13) = 1;
		return _Head;
	}

	/// <summary>
	/// Builds the same sentinel layout as CreateWideTreeHead, for 32-byte nodes.
	/// </summary>
	internal static unsafe std.aby* CreateNodeTreeHead(std.acc* _Al)
	{
		std.aby* _Head = AllocateTreeNodes(_Al, 1u);
		*(std.aby**)_Head = _Head;
		*(std.aby**)((nint)_Head + 4) = _Head;
		*(std.aby**)((nint)_Head + 8) = _Head;
		*(sbyte*)((nint)_Head + 12) = 1;
		*(sbyte*)((nint)_Head + 13) = 1;
		return _Head;
	}

	internal static unsafe void ReleaseNodeStorage(std.ach* _this)
	{
		FreeNodeBlock((std.aci*)_this);
	}

	/// <summary>
	/// Deletes the 88-byte settings object held at offset 12 after DestroyDeviceSettings; a null
	/// pointer does nothing. DeleteDriverSettings does the same for a pointer held in the first
	/// word.
	/// </summary>
	internal static unsafe void DeleteOwnedDriverSettings(std.acm* _this)
	{
		PosnetThermalDriverSettings* _Ptr;
		_Ptr = *(PosnetThermalDriverSettings**)((nint)_this + 12);
		if (_Ptr != null)
		{
			DestroyDeviceSettings((Device.DeviceSettings*)_Ptr);
			delete((void*)_Ptr, 88u);
		}
	}

	internal static unsafe void DeleteDriverSettings(std.acn* _this)
	{
		PosnetThermalDriverSettings* _Ptr;
		_Ptr = *(PosnetThermalDriverSettings**)_this;
		if (_Ptr != null)
		{
			DestroyDeviceSettings((Device.DeviceSettings*)_Ptr);
			delete((void*)_Ptr, 88u);
		}
	}

	/// <summary>
	/// Allocates raw storage for _Count 44-byte nodes. The limit keeps _Count*44 inside uint
	/// (97612893*44 = 4294967292). The allocator is chosen by size, as in AllocatePaymentTypeInfos.
	/// </summary>
	internal static unsafe std.abw* AllocateWideTreeNodes(std.acb* _this, uint _Count)
	{
		void* _Ptr;
		uint _Bytes;
		if (_Count > 97612893u)
		{
			ThrowLengthError();
		}
		_Bytes = _Count * 44u;
		_Ptr = _Bytes >= 4096u ? AllocateLargeBlock(_Bytes) : (_Bytes != 0u ? @new(_Bytes) : null);
		return (std.abw*)_Ptr;
	}

	/// <summary>
	/// Uses the same scheme for 32-byte nodes; 134217727*32 = 4294967264.
	/// </summary>
	internal static unsafe std.aby* AllocateTreeNodes(std.acc* _this, uint _Count)
	{
		void* _Ptr;
		uint _Bytes;
		if (_Count > 134217727u)
		{
			ThrowLengthError();
		}
		_Bytes = _Count * 32u;
		_Ptr = _Bytes >= 4096u ? AllocateLargeBlock(_Bytes) : (_Bytes != 0u ? @new(_Bytes) : null);
		return (std.aby*)_Ptr;
	}

	internal static unsafe void ReleaseNodeStorage(std.aco* _this)
	{
		FreeNodeBlock((std.aci*)_this);
	}

	internal static unsafe void ReleaseWideNodeStorage(std.acq* _this)
	{
		FreeWideNodeBlock((std.ack*)_this);
	}

	internal static unsafe void DestroySettingsOwner(std.acm* _this)
	{
	}

	/// <summary>
	/// Deletes the single 32-byte block held at offset 4 when that word is non-zero.
	/// </summary>
	internal static unsafe void FreeNodeBlock(std.aci* _this)
	{
		uint _Pstart;
		_Pstart = (uint)*(int*)((nint)_this + 4);
		if (_Pstart != 0u)
		{
			delete((void*)_Pstart, 32u);
		}
	}

	/// <summary>
	/// Works like FreeNodeBlock, with a 44-byte size.
	/// </summary>
	internal static unsafe void FreeWideNodeBlock(std.ack* _this)
	{
		uint _Pstart;
		_Pstart = (uint)*(int*)((nint)_this + 4);
		if (_Pstart != 0u)
		{
			delete((void*)_Pstart, 44u);
		}
	}

	/// <summary>
	/// Uses the same erase order as EraseMapTree. FreeKeyedNode tidies each 44-byte node's key
	/// string at offset 16 before deleting the node.
	/// </summary>
	internal static unsafe void EraseWideTree(std.abx* _this, std.acb* _Al, std.abw* _Rootnode)
	{
		std.abw* _Node;
		while (*(sbyte*)((nint)_Rootnode + 13) == 0)
		{
			EraseWideTree(_this, _Al, *(std.abw**)((nint)_Rootnode + 8));
			_Node = _Rootnode;
			_Rootnode = *(std.abw**)_Rootnode;
			FreeKeyedNode(_Al, _Node);
		}
	}

	internal static unsafe void DestroyEmptyHolder(std.acu* _this)
	{
	}

	/// <summary>
	/// Maps a numeric baud rate to the DeviceBaudRate of the same speed. Only the eight listed
	/// rates are recognized. Any other input, including 0, negative values or 600 itself, falls
	/// through to BAUD_RATE_600.
	/// </summary>
	internal static DeviceBaudRate ToDeviceBaudRate(int baudRate)
	{
		switch (baudRate)
		{
			case 1200:
				return DeviceBaudRate.BAUD_RATE_1200;
			case 2400:
				return DeviceBaudRate.BAUD_RATE_2400;
			case 4800:
				return DeviceBaudRate.BAUD_RATE_4800;
			case 9600:
				return DeviceBaudRate.BAUD_RATE_9600;
			case 19200:
				return DeviceBaudRate.BAUD_RATE_19200;
			case 38400:
				return DeviceBaudRate.BAUD_RATE_38400;
			case 57600:
				return DeviceBaudRate.BAUD_RATE_57600;
			case 115200:
				return DeviceBaudRate.BAUD_RATE_115200;
			default:
				return DeviceBaudRate.BAUD_RATE_600;
		}
	}

	/// <summary>
	/// Reaches the PowerDevice through the handle word at offset 4 of the driver object and closes
	/// its connection.
	/// </summary>
	internal static unsafe void ClosePowerDeviceConnection(PowerDeviceDriverImplClr* _this)
	{
		GetPowerDevice((PowerDeviceHandle*)((nint)_this + 4)).CloseConnect();
	}

	/// <summary>
	/// Performs the same handle lookup as GetPosnetThermal, cast to PowerDevice.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe PowerDevice GetPowerDevice(PowerDeviceHandle* _this)
	{
		IntPtr handle;
		handle = new IntPtr(*(int*)_this);
		GCHandle gCHandle = GCHandle.FromIntPtr(handle);
		return (PowerDevice)gCHandle.Target;
	}

	[SecurityCritical, DebuggerStepThrough]
	internal static unsafe PowerDeviceHandle* SetPowerDevice(PowerDeviceHandle* _this, PowerDevice t)
	{
		IntPtr handle;
		handle = new IntPtr(*(int*)_this);
		GCHandle gCHandle = GCHandle.FromIntPtr(handle);
		gCHandle.Target = t;
		return _this;
	}

	[SecurityCritical, DebuggerStepThrough]
	internal static unsafe void FreePowerDeviceHandle(PowerDeviceHandle* _this)
	{
		IntPtr handle;
		handle = new IntPtr(*(int*)_this);
		GCHandle gCHandle = GCHandle.FromIntPtr(handle);
		gCHandle.Free();
		*(int*)_this = 0;
	}

	/// <summary>
	/// Follows the same slot lifecycle as the PosnetThermal helpers: allocate with a null target,
	/// set, get, then free and zero.
	/// </summary>
	[DebuggerStepThrough, SecuritySafeCritical]
	internal static unsafe PowerDeviceHandle* AllocPowerDeviceHandle(PowerDeviceHandle* _this)
	{
		IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
		*(void**)_this = handle.ToPointer();
		return _this;
	}

	/// <summary>
	/// These tag initializers write nothing and return _this.
	/// </summary>
	internal static unsafe boost.none_t* InitNoneTag(boost.none_t* _this, boost.none_t.init_tag __formal)
	{
		return _this;
	}

	internal static unsafe boost.optional_ns.in_place_init_t* InitInPlaceTag(boost.optional_ns.in_place_init_t* _this, boost.optional_ns.in_place_init_t.init_tag __formal)
	{
		return _this;
	}

	internal static unsafe boost.optional_ns.in_place_init_if_t* InitInPlaceIfTag(boost.optional_ns.in_place_init_if_t* _this, boost.optional_ns.in_place_init_if_t.init_tag __formal)
	{
		return _this;
	}

	[SecuritySafeCritical]
	internal static unsafe CASScaleDevice GetScaleDevice(ScaleDeviceHandle* _this)
	{
		IntPtr handle;
		handle = new IntPtr(*(int*)_this);
		GCHandle gCHandle = GCHandle.FromIntPtr(handle);
		return (CASScaleDevice)gCHandle.Target;
	}

	[SecurityCritical, DebuggerStepThrough]
	internal static unsafe ScaleDeviceHandle* SetScaleDevice(ScaleDeviceHandle* _this, CASScaleDevice t)
	{
		IntPtr handle;
		handle = new IntPtr(*(int*)_this);
		GCHandle gCHandle = GCHandle.FromIntPtr(handle);
		gCHandle.Target = t;
		return _this;
	}

	[DebuggerStepThrough, SecurityCritical]
	internal static unsafe void FreeScaleDeviceHandle(ScaleDeviceHandle* _this)
	{
		IntPtr handle;
		handle = new IntPtr(*(int*)_this);
		GCHandle gCHandle = GCHandle.FromIntPtr(handle);
		gCHandle.Free();
		*(int*)_this = 0;
	}

	/// <summary>
	/// Follows the same slot lifecycle for the scale device: allocate with a null target, set the
	/// target, get it, then free and zero the word.
	/// </summary>
	[DebuggerStepThrough, SecuritySafeCritical]
	internal static unsafe ScaleDeviceHandle* AllocScaleDeviceHandle(ScaleDeviceHandle* _this)
	{
		IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
		*(void**)_this = handle.ToPointer();
		return _this;
	}

	/// <summary>
	/// Stores priceFactor at offset 8 before the driver is created, then returns the driver's
	/// Create result. The factor stays written even when Create returns false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool CreateMassaScale(MassaVpmUnmanagedWrapper* _this, int port, int baudRate, int portTimeoutInMs, double priceFactor)
	{
		*(double*)((nint)_this + 8) = priceFactor;
		return ResolveMassaVpmDriver((g.MassaVpmHandle*)_this).Create(port, baudRate, portTimeoutInMs);
	}
}
