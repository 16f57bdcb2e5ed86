/*
 * Low-level helpers over raw memory, with fields reached by byte offset as 32-bit words: checked
 * allocation, memmove-based copying, growth and resizing of contiguous buffers, teardown of tree
 * nodes and owned buffers, and a set of helpers for sorting and searching char ranges. Each
 * Allocate overload calls ThrowLengthError when the byte size would pass 32 bits. It takes 4096
 * bytes or more from AllocateLargeBlock and smaller sizes from @new, and returns null for a count
 * of zero. PartitionByMedianGuess calls GuessMedian, which calls MedianOfThree. PopHeapHole ends
 * in PushHeapByIndex, and BinarySearch relies on LowerBound. In the vector helpers, offsets 0, 4
 * and 8 hold begin, end and capacity end.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Decrements the int at offset 16, and clears the int at offset 12 once that count reaches
	/// zero; a count that is already zero goes to -1 and leaves offset 12 unchanged.
	/// </summary>
	internal static unsafe void DecrementCount(std.hq* counter)
	{
		*(int*)((nint)counter + 16) = *(int*)((nint)counter + 16) - 1;
		if (*(int*)((nint)counter + 16) == 0)
		{
			*(int*)((nint)counter + 12) = 0;
		}
	}

	internal static unsafe void Destroy(boost.range_detail.hw*** range)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorNotEqual(boost.iterators.ia* lhs, boost.iterators.ia* rhs)
	{
		// Both sides are reinterpreted as the iterator type IteratorEqual reads, so inequality is
		// always the exact negation of that test.
		return !IteratorEqual((boost.algorithm.gw*)lhs, (boost.algorithm.gw*)rhs);
	}

	/// <summary>
	/// Compares end (offset 4) with capacity end (offset 8): if there is spare room, the string is
	/// built in place, and otherwise the current end is passed as the insertion point for a
	/// reallocation.
	/// </summary>
	internal static unsafe std.at* EmplaceBack(std.fb* vector, std.at* value)
	{
		uint last = (uint)(*(int*)((nint)vector + 4));
		if ((int)last != *(int*)((nint)vector + 8))
		{
			return EmplaceStringWithRoom(vector, value);
		}
		return EmplaceStringReallocate(vector, last, value);
	}

	[SpecialName]
	internal static unsafe std.ho* Assign(std.ho* target, std.ho* source)
	{
		*(int*)((nint)target + 4) = 0;
		*(int*)target = *(int*)source;
		*(int*)((nint)target + 8) = *(int*)((nint)source + 8);
		return target;
	}

	internal static unsafe std._Container_proxy* Allocate(std.ib* allocator, uint _Count)
	{
		// 536870911 × 8 = 4294967288, which still fits in a uint, so any count that passes this
		// check cannot wrap in the multiplication below.
		if (_Count > 536870911u)
		{
			ThrowLengthError();
		}
		uint size = _Count * 8u;
		void* result;
		// Blocks of 4096 bytes or more go through AllocateLargeBlock; a zero size gives null
		// without allocating anything.
		if (size >= 4096u)
		{
			result = AllocateLargeBlock(size);
		}
		else if (size != 0u)
		{
			result = @new(size);
		}
		else
		{
			result = null;
		}
		return (std._Container_proxy*)result;
	}

	/// <summary>
	/// Stable insertion sort ordered by the built-in &lt; on char values. Each element either jumps
	/// to the front, when it is below the first element, or walks left while its left neighbour is
	/// larger. Returns _Last; an empty or one-element range is returned untouched.
	/// </summary>
	internal static unsafe char* InsertionSort(char* _First, char* _Last, std.ed _Pred)
	{
		if (_First != _Last)
		{
			char* current = _First + 1;
			if (current != _Last)
			{
				do
				{
					char* hole = current;
					char value = *current;
					if (value < *_First)
					{
						// Shifts [_First, current) right by one slot so the front is free. Because
						// the new value is below *_First, the inner loop below would never find a
						// stopping point, and this branch avoids running it.
						MoveBackward(_First, current, current + 1);
						*_First = value;
					}
					else
					{
						char* previous = current;
						// No bound check is needed here: the earlier test guarantees *_First is
						// not greater than value, so the scan stops at _First at the latest.
						while (true)
						{
							previous = previous - 1;
							char previousValue = *previous;
							if (!(value < previousValue))
							{
								break;
							}
							*hole = previousValue;
							hole = previous;
						}
						*hole = value;
					}
					current = current + 1;
				}
				while (current != _Last);
			}
		}
		return _Last;
	}

	/// <summary>
	/// Three-way partition around a pivot chosen by GuessMedian. On return, [pivotFirst, pivotLast)
	/// holds every value equal to the pivot, with smaller values before it and larger values after.
	/// Both bounds are written into result as ints at offsets 0 and 4.
	/// </summary>
	internal static unsafe std.ic* PartitionByMedianGuess(std.ic* result, char* _First, char* _Last, std.ed _Pred)
	{
		char* mid = _First + ((_Last - _First) >> 1);
		// _Last - 1 is passed because GuessMedian treats its last argument as the final element,
		// not one past it.
		GuessMedian(_First, mid, _Last - 1, _Pred);
		char* pivotFirst = mid;
		char* pivotLast = mid + 1;
		// Widens the pivot block leftward over neighbours that compare neither less nor greater,
		// that is, equal ones.
		if (_First < pivotFirst)
		{
			do
			{
				char before = *(pivotFirst - 1);
				char pivot = *pivotFirst;
				if (before < pivot || pivot < before)
				{
					break;
				}
				pivotFirst = pivotFirst - 1;
			}
			while (_First < pivotFirst);
		}
		if (pivotLast < _Last)
		{
			char pivotValue = *pivotFirst;
			do
			{
				char after = *pivotLast;
				if (after < pivotValue || pivotValue < after)
				{
					break;
				}
				pivotLast = pivotLast + 1;
			}
			while (pivotLast < _Last);
		}
		char* right = pivotLast;
		char* left = pivotFirst;
		// Each round scans right for a smaller value and left for a larger one, then either swaps
		// the two strays directly or rotates one of them through the pivot block when only one
		// side has a stray.
		while (true)
		{
			if (right < _Last)
			{
				do
				{
					char currentPivot = *pivotFirst;
					char rightValue = *right;
					// Values equal to the pivot are swapped to pivotLast, which grows the block; a
					// smaller value stops the scan so it can be moved left.
					if (!(currentPivot < rightValue))
					{
						if (rightValue < currentPivot)
						{
							break;
						}
						if (pivotLast != right)
						{
							char rightSwap = *pivotLast;
							*pivotLast = rightValue;
							*right = rightSwap;
						}
						pivotLast = pivotLast + 1;
					}
					right = right + 1;
				}
				while (right < _Last);
			}
			if (_First < left)
			{
				char* candidate = left - 1;
				do
				{
					char candidateValue = *candidate;
					char leftPivot = *pivotFirst;
					// Mirror image of the right scan: equal values join the block from its left
					// edge, and a larger value stops the scan.
					if (!(candidateValue < leftPivot))
					{
						if (leftPivot < candidateValue)
						{
							break;
						}
						pivotFirst = pivotFirst - 1;
						if (pivotFirst != candidate)
						{
							char leftSwap = *pivotFirst;
							*pivotFirst = candidateValue;
							*candidate = leftSwap;
						}
					}
					left = left - 1;
					candidate = candidate - 1;
				}
				while (_First < left);
			}
			// The left side is exhausted. A smaller value on the right is rotated through the
			// block (first element to pivotLast, then into *right), so the block shifts right by
			// one. When both sides are exhausted the partition is done.
			if (left == _First)
			{
				if (right == _Last)
				{
					break;
				}
				if (pivotLast != right)
				{
					char swapped = *pivotFirst;
					*pivotFirst = *pivotLast;
					*pivotLast = swapped;
				}
				pivotLast = pivotLast + 1;
				char moved = *pivotFirst;
				*pivotFirst = *right;
				*right = moved;
				pivotFirst = pivotFirst + 1;
				right = right + 1;
			}
			else if (right == _Last)
			{
				left = left - 1;
				pivotFirst = pivotFirst - 1;
				if (left != pivotFirst)
				{
					char swapped = *left;
					*left = *pivotFirst;
					*pivotFirst = swapped;
				}
				pivotLast = pivotLast - 1;
				char moved = *pivotFirst;
				*pivotFirst = *pivotLast;
				*pivotLast = moved;
			}
			else
			{
				// Both scans stopped on strays, so a plain swap puts each of them on its proper
				// side.
				left = left - 1;
				char exchanged = *right;
				*right = *left;
				*left = exchanged;
				right = right + 1;
			}
		}
		*(int*)result = (int)pivotFirst;
		*(int*)((nint)result + 4) = (int)pivotLast;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool BinarySearch(char* _First, char* _Last, char* _Val, std.ed _Pred)
	{
		char* found = LowerBound(_First, _Last, _Val, _Pred);
		// LowerBound gives the first element not below *_Val. The value was found only when that
		// position exists and *_Val is not below it, meaning the two are equal.
		return found != _Last && !(*_Val < *found);
	}

	internal static unsafe boost.hh* InvokeFinder(boost.hh* functor, boost.detail.function.function_buffer* function_obj_ptr, std.du a0, std.du a1)
	{
		// The function buffer is treated as the finder object; its result is written into functor,
		// which is handed back as the return slot.
		FindSeparators((boost.algorithm.detail.gf*)function_obj_ptr, functor, a0, a1);
		return functor;
	}

	/// <summary>
	/// Decrements the count at offset 16. When it reaches zero, offset 12 is reset; otherwise
	/// offset 12 steps forward by one.
	/// </summary>
	internal static unsafe void DecrementAndAdvance(std.hq* counter)
	{
		*(int*)((nint)counter + 16) = *(int*)((nint)counter + 16) - 1;
		if (*(int*)((nint)counter + 16) == 0)
		{
			*(int*)((nint)counter + 12) = 0;
		}
		else
		{
			*(int*)((nint)counter + 12) = *(int*)((nint)counter + 12) + 1;
		}
	}

	internal static unsafe uint CalculateGrowth(std.fb* vector, uint _Newsize)
	{
		// Capacity counts 24-byte elements. Example: a capacity of 10 gives half = 5 and geometric
		// = 15, and a request for 20 returns 20 instead.
		uint capacity = (uint)((*(int*)((nint)vector + 8) - *(int*)vector) / 24);
		uint half = capacity >> 1;
		// Growth is capped at 178956970, the same limit Allocate(std.fz*) enforces. The comparison
		// is written as a subtraction so that capacity + half cannot overflow.
		if (capacity > 178956970u - half)
		{
			return 178956970u;
		}
		uint geometric = half + capacity;
		if (geometric < _Newsize)
		{
			return _Newsize;
		}
		return geometric;
	}

	/// <summary>
	/// Sifts a hole at _Hole down to the bottom of a max-heap of _Bottom elements by always taking
	/// the larger child, then lets PushHeapByIndex place *_Val on the way back up, no higher than
	/// the original hole.
	/// </summary>
	internal static unsafe void PopHeapHole(char* _First, int _Hole, int _Bottom, char* _Val, std.ed _Pred)
	{
		int top = _Hole;
		int index = _Hole;
		int maxNonLeaf = _Bottom - 1 >> 1;
		if (_Hole < maxNonLeaf)
		{
			do
			{
				// 2 × index + 2 is the right child. On ties the right child is kept, because the
				// left is chosen only when the right is strictly smaller.
				index = index * 2 + 2;
				if (_First[index] < _First[index - 1])
				{
					index = index - 1;
				}
				_First[_Hole] = _First[index];
				_Hole = index;
			}
			while (index < maxNonLeaf);
		}
		// An even _Bottom leaves one node with only a left child. Example: _Bottom = 6 gives
		// maxNonLeaf = 2, whose only child is at index 5 = _Bottom - 1.
		if (index == maxNonLeaf && _Bottom % 2 == 0)
		{
			_First[_Hole] = _First[_Bottom - 1];
			_Hole = _Bottom - 1;
		}
		PushHeapByIndex(_First, _Hole, top, _Val, _Pred);
	}

	/// <summary>
	/// _Last is the final element, not one past it, so count is one less than the number of
	/// elements. Above 40, this takes a median of three medians-of-three spread across the range;
	/// otherwise it uses one median-of-three.
	/// </summary>
	internal static unsafe void GuessMedian(char* _First, char* _Mid, char* _Last, std.ed _Pred)
	{
		int count = (int)((nint)_Last - (nint)_First >> 1);
		if (40 < count)
		{
			// Example: count 48 gives step 6, so the samples are First+0/6/12, Mid-6/Mid/Mid+6 and
			// Last-12/-6/-0, and the last call leaves their median at _Mid.
			int step = count + 1 >> 3;
			int twoSteps = step << 1;
			char* firstMid = _First + step;
			MedianOfThree(_First, firstMid, _First + twoSteps, _Pred);
			MedianOfThree(_Mid - step, _Mid, _Mid + step, _Pred);
			char* lastMid = _Last - step;
			MedianOfThree(_Last - twoSteps, lastMid, _Last, _Pred);
			MedianOfThree(firstMid, _Mid, lastMid, _Pred);
		}
		else
		{
			MedianOfThree(_First, _Mid, _Last, _Pred);
		}
	}

	/// <summary>
	/// Binary search for the first element not below *_Val, in a range sorted by &lt;. The shift by
	/// one turns the byte distance into a count of 2-byte chars, and an empty range returns _First.
	/// </summary>
	internal static unsafe char* LowerBound(char* _First, char* _Last, char* _Val, std.ed _Pred)
	{
		char* result = _First;
		int count = (int)((nint)_Last - (nint)_First >> 1);
		if (0 < count)
		{
			char value = *_Val;
			do
			{
				int half = count / 2;
				char* middle = result + half;
				if (*middle < value)
				{
					result = middle + 1;
					// Skips the middle element and everything before it: count becomes count -
					// half - 1. Example: count 7, half 3 leaves 3.
					count = -1 - half + count;
				}
				else
				{
					count = half;
				}
			}
			while (0 < count);
		}
		return result;
	}

	internal static unsafe std.at* Allocate(std.fz* allocator, uint _Count)
	{
		// 178956970 × 24 = 4294967280, still within a uint, so the size below cannot wrap for
		// accepted counts.
		if (_Count > 178956970u)
		{
			ThrowLengthError();
		}
		uint size = _Count * 24u;
		void* result;
		if (size >= 4096u)
		{
			result = AllocateLargeBlock(size);
		}
		else if (size != 0u)
		{
			result = @new(size);
		}
		else
		{
			result = null;
		}
		return (std.at*)result;
	}

	/// <summary>
	/// Moves the hole up toward _Top while the parent is smaller than *_Val, shifting each such
	/// parent down, then stores *_Val in the final hole. If _Hole is not above _Top, the value is
	/// stored in place.
	/// </summary>
	internal static unsafe void PushHeapByIndex(char* _First, int _Hole, int _Top, char* _Val, std.ed _Pred)
	{
		int parent = _Hole - 1 >> 1;
		if (_Top < _Hole)
		{
			do
			{
				char parentValue = _First[parent];
				if (!(parentValue < *_Val))
				{
					break;
				}
				_First[_Hole] = parentValue;
				_Hole = parent;
				parent = parent - 1 >> 1;
			}
			while (_Top < _Hole);
		}
		_First[_Hole] = *_Val;
	}

	/// <summary>
	/// Orders the three slots in place so that *_First ≤ *_Mid ≤ *_Last. The first swap fixes first
	/// and mid, then a small last is moved down and compared once more against first.
	/// </summary>
	internal static unsafe void MedianOfThree(char* _First, char* _Mid, char* _Last, std.ed _Pred)
	{
		char midValue = *_Mid;
		char firstValue = *_First;
		if (midValue < firstValue)
		{
			*_Mid = firstValue;
			*_First = midValue;
		}
		char lastValue = *_Last;
		if (lastValue < *_Mid)
		{
			*_Last = *_Mid;
			*_Mid = lastValue;
			firstValue = *_First;
			if (lastValue < firstValue)
			{
				*_Mid = firstValue;
				*_First = lastValue;
			}
		}
	}

	internal static unsafe char* Copy(char* _First, char* _Last, char* _Dest)
	{
		// The length is in bytes, so this copies whole chars without scaling. memmove keeps
		// overlapping ranges correct, and the returned pointer is one past the last char written.
		uint length = (uint)((nint)_Last - (nint)_First);
		memmove((void*)_Dest, (void*)_First, length);
		return (char*)((int)length + (nint)_Dest);
	}

	internal static unsafe void ReleaseFirst(std.ii* holder)
	{
		uint buffer = (uint)(*(int*)holder);
		if (buffer != 0u)
		{
			TidyString((std.at*)buffer);
		}
	}

	internal static unsafe char** Allocate(std.hz* allocator, uint _Count)
	{
		// 1073741823 × 4 = 4294967292, the largest multiple of 4 a uint holds, so accepted counts
		// cannot wrap.
		if (_Count > 1073741823u)
		{
			ThrowLengthError();
		}
		uint size = _Count * 4u;
		void* result;
		if (size >= 4096u)
		{
			result = AllocateLargeBlock(size);
		}
		else if (size != 0u)
		{
			result = @new(size);
		}
		else
		{
			result = null;
		}
		return (char**)result;
	}

	internal static unsafe char** Copy(char** _First, char** _Last, char** _Dest)
	{
		uint length = (uint)((nint)_Last - (nint)_First);
		memmove((void*)_Dest, (void*)_First, length);
		return (char**)((int)length + (nint)_Dest);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorEqual(boost.algorithm.gw* iterator, boost.algorithm.gw* Other)
	{
		bool leftAtEnd = *(int*)iterator == 0 || *(byte*)((nint)iterator + 48) != 0;
		bool rightAtEnd = *(int*)Other == 0 || *(byte*)((nint)Other + 48) != 0;
		if (!leftAtEnd)
		{
			if (rightAtEnd)
			{
				return false;
			}
			return RangesEqual((boost.hh*)((nint)iterator + 32), (boost.hh*)((nint)Other + 32))
				&& *(int*)((nint)iterator + 40) == *(int*)((nint)Other + 40)
				&& *(int*)((nint)iterator + 44) == *(int*)((nint)Other + 44);
		}
		return leftAtEnd == rightAtEnd;
	}

	/// <summary>
	/// Compares the first range with the same number of bytes at _First2, as unsigned bytes.
	/// Returns -1 or 1 at the first difference, and 0 when all bytes match or the range is empty.
	/// </summary>
	internal static unsafe int CompareBytes(char* _First1, char* _Last1, char* _First2)
	{
		int length = (int)((nint)_Last1 - (nint)_First1);
		byte* left = (byte*)_First1;
		byte* right = (byte*)_First2;
		int result = 0;
		if (length != 0)
		{
			while (true)
			{
				byte leftValue = *left;
				byte rightValue = *right;
				if (leftValue < rightValue)
				{
					result = -1;
					break;
				}
				if (leftValue > rightValue)
				{
					result = 1;
					break;
				}
				if (length == 1)
				{
					break;
				}
				length = length - 1;
				left = left + 1;
				right = right + 1;
			}
		}
		return result;
	}

	internal static unsafe void Destroy(std._Ref_count_base* counter)
	{
	}

	internal static unsafe void Release(Wrappers.CComInit* init)
	{
		// CoUninitialize runs only for a non-negative stored value, so a negative one leaves COM
		// state alone.
		if (*(int*)init >= 0)
		{
			CoUninitialize();
		}
	}

	internal static unsafe void Destroy(std.ew* owner)
	{
		// The list lives at offset 104. Its elements are cleared before its head node is freed,
		// because ClearList still walks from that head.
		std.ew* member = (std.ew*)((nint)owner + 104);
		ClearList(member);
		FreeListHead((std.fo*)member);
	}

	internal static unsafe void FreeBuffer(Wrappers.mw* owner)
	{
		// The block pointer sits at offset 4 and is freed only when nonzero; the field itself is
		// not reset afterwards. The other FreeBuffer overloads follow the same pattern.
		uint buffer = (uint)(*(int*)((nint)owner + 4));
		if (buffer != 0u)
		{
			FreeBlock(buffer);
		}
	}

	internal static unsafe void DestroyTree(std.ny* tree)
	{
		EraseSubtreeAndHead((std.pa*)tree);
	}

	internal static unsafe void FreeBuffer(Wrappers.nk* owner)
	{
		uint buffer = (uint)(*(int*)((nint)owner + 4));
		if (buffer != 0u)
		{
			FreeBlock(buffer);
		}
	}

	internal static unsafe void FreeBuffer(Wrappers.nz* owner)
	{
		uint buffer = (uint)(*(int*)((nint)owner + 4));
		if (buffer != 0u)
		{
			FreeBlock(buffer);
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasKind6(ProcessedLine* line)
	{
		return *(int*)((nint)line + 24) == 6;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasKind9(ProcessedLine* line)
	{
		return *(int*)((nint)line + 24) == 9;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasSpecialKind(ProcessedLine* line)
	{
		int kind = *(int*)((nint)line + 24);
		// Kinds 4, 5, 6 and 9 count as special; HasKind6 and HasKind9 each test one of these
		// values alone.
		return kind == 6 || kind == 5 || kind == 4 || kind == 9;
	}

	/// <summary>
	/// Maps one character of the standard Base64 alphabet to its 6-bit value and returns -1 for
	/// anything else, including the '=' padding character. The unsigned subtraction wraps values
	/// below the range start to large numbers, so each range needs only one comparison.
	/// </summary>
	internal static int DecodeBase64Char(uint ch)
	{
		uint offset = ch - 65u;
		if (offset <= 25u)
		{
			return (int)offset;
		}
		if (ch - 97u <= 25u)
		{
			// Lowercase letters follow the 26 capitals: 'a' (97) − 71 = 26 and 'z' gives 51.
			return (int)ch - 71;
		}
		if (ch - 48u <= 9u)
		{
			// Digits follow the letters: '0' (48) + 4 = 52 and '9' gives 61.
			return (int)ch + 4;
		}
		if (ch == 43u)
		{
			return 62;
		}
		int result;
		if (ch != 47u)
		{
			result = -1;
		}
		else
		{
			result = 63;
		}
		return result;
	}

	internal static unsafe void FreeBuffer(TFontItem* item)
	{
		uint buffer = (uint)(*(int*)((nint)item + 4));
		if (buffer != 0u)
		{
			FreeBlock(buffer);
		}
	}

	internal static unsafe void TidyTree(std.ob* tree)
	{
		EraseTreeAndHead((std.pe*)tree, (std.pl*)tree);
	}

	internal static unsafe void FreeBuffer(Wrappers.mz* owner)
	{
		uint buffer = (uint)(*(int*)((nint)owner + 4));
		if (buffer != 0u)
		{
			FreeBlock(buffer);
		}
	}

	internal static unsafe void TidyTree(std.od* tree)
	{
		EraseFontTreeAndHead((std.pc*)tree, (std.pi*)tree);
	}

	internal static unsafe void FreeBuffer(std.oh* owner)
	{
		uint buffer = (uint)(*(int*)((nint)owner + 4));
		if (buffer != 0u)
		{
			FreeBlock(buffer);
		}
	}

	internal static unsafe std.oi* Find(std.oj* tree, std.oi* result, std.at* _Keyval)
	{
		*(int*)result = FindNode(tree, _Keyval);
		return result;
	}

	internal static unsafe void TidyTree(std.oj* tree)
	{
		EraseTreeAndHead((std.pe*)tree, (std.pl*)tree);
	}

	internal static unsafe void DeleteChar(std.ol* holder)
	{
		uint pointer = (uint)(*(int*)holder);
		if (pointer != 0u)
		{
			delete((void*)pointer, 2u);
		}
	}

	internal static unsafe void DestroyBuffer(std.om* buffer)
	{
		TidyByteBuffer(buffer);
	}

	internal static unsafe void FreeBuffer(std.oo* owner)
	{
		uint buffer = (uint)(*(int*)((nint)owner + 4));
		if (buffer != 0u)
		{
			FreeBlock(buffer);
		}
	}

	internal static unsafe ProcessedLine* LineAt(std.ez* lines, uint _Pos)
	{
		// Lines are 40 bytes apart starting at the word at offset 0. No bounds check is made, so
		// _Pos must be below LineCount.
		return (ProcessedLine*)((int)(_Pos * 40u) + *(int*)lines);
	}

	internal static unsafe uint LineCount(std.ez* lines)
	{
		// Element count is the byte distance from begin to end divided by the 40-byte line size.
		return (uint)((*(int*)((nint)lines + 4) - *(int*)lines) / 40);
	}

	internal static unsafe void FreeBuffer(std.oq* owner)
	{
		uint buffer = (uint)(*(int*)((nint)owner + 4));
		if (buffer != 0u)
		{
			FreeBlock(buffer);
		}
	}

	internal static unsafe void FreeBuffer(std.ot* owner)
	{
		uint buffer = (uint)(*(int*)((nint)owner + 4));
		if (buffer != 0u)
		{
			FreeBlock(buffer);
		}
	}

	internal static unsafe std.mv* End(std.ey* vector, std.mv* result)
	{
		*(int*)result = *(int*)((nint)vector + 4);
		return result;
	}

	[SpecialName]
	internal static unsafe std.ey* ConstructVector(std.ey* vector, std.ey* _Right)
	{
		*(int*)vector = 0;
		*(int*)((nint)vector + 4) = 0;
		*(int*)((nint)vector + 8) = 0;
		std.ey* rightLast = (std.ey*)((nint)_Right + 4);
		// The new vector starts empty, and then ConstructBytes copies _Right's bytes from begin to
		// end; capacity beyond that is not carried over.
		ConstructBytes(vector, (uint)(*(int*)rightLast - *(int*)_Right), (byte**)_Right, (byte**)rightLast);
		return vector;
	}

	internal static unsafe std.ey* ConstructVector(std.ey* vector)
	{
		*(int*)vector = 0;
		*(int*)((nint)vector + 4) = 0;
		*(int*)((nint)vector + 8) = 0;
		return vector;
	}

	internal static unsafe void FreeBuffer(std.ou* owner)
	{
		uint buffer = (uint)(*(int*)((nint)owner + 4));
		if (buffer != 0u)
		{
			FreeBlock(buffer);
		}
	}

	internal static unsafe void FreeBuffer(std.nx* owner)
	{
		uint buffer = (uint)(*(int*)((nint)owner + 4));
		if (buffer != 0u)
		{
			FreeBlock(buffer);
		}
	}

	internal static unsafe void FreeBuffer(std.nw* owner)
	{
		uint buffer = (uint)(*(int*)((nint)owner + 4));
		if (buffer != 0u)
		{
			FreeBlock(buffer);
		}
	}

	internal static unsafe void FreeBuffer(std.nv* owner)
	{
		uint buffer = (uint)(*(int*)((nint)owner + 4));
		if (buffer != 0u)
		{
			FreeBlock(buffer);
		}
	}

	internal static unsafe void DestroyTree(std.pa* tree)
	{
		EraseSubtreeAndHead(tree);
	}

	internal static unsafe void FreeBuffer(Wrappers.CWsaInit* owner)
	{
		uint buffer = (uint)(*(int*)((nint)owner + 4));
		if (buffer != 0u)
		{
			FreeBlock(buffer);
		}
	}

	internal static unsafe std.ph* MakeIterator(std.ph* iterator, std.pb* _Pnode, std.pc* _Plist)
	{
		*(int*)iterator = (int)_Pnode;
		return iterator;
	}

	internal static unsafe std.of* ConstructTree(std.of* tree, std.pj* _Parg)
	{
		*(int*)tree = 0;
		*(int*)((nint)tree + 4) = 0;
		*(int*)tree = (int)CreateHeadNode((std.pi*)tree);
		return tree;
	}

	/// <summary>
	/// Takes the source's three words and zeroes them, so the source is left as an empty vector and
	/// the block has exactly one owner.
	/// </summary>
	internal static unsafe void MoveVector(std.go* target, std.go* _Right)
	{
		*(int*)target = *(int*)_Right;
		*(int*)((nint)target + 4) = *(int*)((nint)_Right + 4);
		*(int*)((nint)target + 8) = *(int*)((nint)_Right + 8);
		*(int*)_Right = 0;
		*(int*)((nint)_Right + 4) = 0;
		*(int*)((nint)_Right + 8) = 0;
	}

	/// <summary>
	/// Shrinking only moves end. Growing within capacity zero-fills the new bytes. Growing past
	/// capacity reallocates. Example: size 10, capacity 16, a new size of 12 zero-fills 2 bytes,
	/// while 20 reallocates.
	/// </summary>
	internal static unsafe void Resize(std.ey* vector, uint _Newsize, std._Value_init_tag* _Val)
	{
		uint last = (uint)(*(int*)((nint)vector + 4));
		uint first = (uint)(*(int*)vector);
		uint size = last - first;
		if (_Newsize < size)
		{
			*(int*)((nint)vector + 4) = (int)(first + _Newsize);
		}
		else if (_Newsize > size)
		{
			if (_Newsize > (uint)(*(int*)((nint)vector + 8) - (int)first))
			{
				ResizeBytesReallocate(vector, _Newsize, _Val);
			}
			else
			{
				byte* end = (byte*)last;
				*(int*)((nint)vector + 4) = (int)ZeroConstructBytes(end, _Newsize - size, (std.fi*)vector);
			}
		}
	}

	/// <summary>
	/// The head node links its words at offsets 0, 4 and 8 to itself and sets bytes 12 and 13 to 1.
	/// Byte 13 being nonzero is what stops EraseFontTree and EraseTree.
	/// </summary>
	internal static unsafe std.pb* CreateHeadNode(std.pi* _Al)
	{
		std.pb* node = Allocate(_Al, 1u);
		*(int*)node = (int)node;
		*(int*)((nint)node + 4) = (int)node;
		*(int*)((nint)node + 8) = (int)node;
		*(sbyte*)((nint)node + 12) = 1;
		*(sbyte*)((nint)node + 13) = 1;
		return node;
	}

	internal static unsafe std.pd* CreateHeadNode(std.pl* _Al)
	{
		std.pd* node = Allocate(_Al, 1u);
		*(int*)node = (int)node;
		*(int*)((nint)node + 4) = (int)node;
		*(int*)((nint)node + 8) = (int)node;
		*(sbyte*)((nint)node + 12) = 1;
		*(sbyte*)((nint)node + 13) = 1;
		return node;
	}

	internal static unsafe void Release(std.pt* holder)
	{
		uint pointer = (uint)(*(int*)holder);
		if (pointer != 0u)
		{
			TidyByteBuffer((std.om*)pointer);
		}
	}

	internal static unsafe std.pb* Allocate(std.pi* allocator, uint _Count)
	{
		// 107374182 × 40 = 4294967280, so accepted counts cannot wrap; 40 is also the node size
		// FreeFontNode and FreeNode(std.pw*) release.
		if (_Count > 107374182u)
		{
			ThrowLengthError();
		}
		uint size = _Count * 40u;
		void* result;
		if (size >= 4096u)
		{
			result = AllocateLargeBlock(size);
		}
		else if (size != 0u)
		{
			result = @new(size);
		}
		else
		{
			result = null;
		}
		return (std.pb*)result;
	}

	internal static unsafe std.pd* Allocate(std.pl* allocator, uint _Count)
	{
		// 82595524 × 52 = 4294967248, within a uint; 52 matches the size FreeNode(std.qp*) passes
		// to delete.
		if (_Count > 82595524u)
		{
			ThrowLengthError();
		}
		uint size = _Count * 52u;
		void* result;
		if (size >= 4096u)
		{
			result = AllocateLargeBlock(size);
		}
		else if (size != 0u)
		{
			result = @new(size);
		}
		else
		{
			result = null;
		}
		return (std.pd*)result;
	}

	internal static unsafe void DestroyRange(std.ey* vector, byte* first, byte* last)
	{
	}

	internal static unsafe void FreeNode(std.qe* holder)
	{
		FreeNode((std.pw*)holder);
	}

	internal static unsafe void Destroy(std.py* value)
	{
	}

	internal static unsafe void Destroy(std.qa* value)
	{
	}

	internal static unsafe void FreeNode(std.pw* holder)
	{
		uint node = (uint)(*(int*)((nint)holder + 4));
		if (node != 0u)
		{
			delete((void*)node, 40u);
		}
	}

	/// <summary>
	/// Sets begin and end to the new block and capacity end to begin + _Newcapacity, so the buffer
	/// starts empty. A capacity of zero leaves all three words null.
	/// </summary>
	internal static unsafe void AllocateBuffer(std.om* buffer, uint _Newcapacity)
	{
		void* memory;
		sbyte** end = (sbyte**)((nint)buffer + 4);
		nint capacityEnd = (nint)buffer + 8;
		if (_Newcapacity >= 4096u)
		{
			memory = AllocateLargeBlock(_Newcapacity);
		}
		else if (_Newcapacity != 0u)
		{
			memory = @new(_Newcapacity);
		}
		else
		{
			memory = null;
		}
		*(int*)buffer = (int)memory;
		*(int*)end = (int)memory;
		*(int*)capacityEnd = (int)((nint)memory + (int)_Newcapacity);
	}

	internal static unsafe byte* Copy(byte* _First, byte* _Last, byte* _Dest)
	{
		uint length = (uint)((nint)_Last - (nint)_First);
		memmove((void*)_Dest, (void*)_First, length);
		return (byte*)((int)length + (nint)_Dest);
	}

	/// <summary>
	/// Frees a subtree: it recurses into the child at offset 8 and loops along the child at offset
	/// 0. Each node's child link is read before the node is freed, and the walk stops at any node
	/// whose byte 13 is set, such as the head.
	/// </summary>
	internal static unsafe void EraseFontTree(std.pc* tree, std.pi* _Al, std.pb* _Rootnode)
	{
		if (*(sbyte*)((nint)_Rootnode + 13) == 0)
		{
			do
			{
				EraseFontTree(tree, _Al, (std.pb*)(*(int*)((nint)_Rootnode + 8)));
				std.pb* node = _Rootnode;
				_Rootnode = (std.pb*)(*(int*)_Rootnode);
				FreeFontNode(_Al, node);
			}
			while (*(sbyte*)((nint)_Rootnode + 13) == 0);
		}
	}

	internal static unsafe void EraseTree(std.pe* tree, std.pl* _Al, std.pd* _Rootnode)
	{
		if (*(sbyte*)((nint)_Rootnode + 13) == 0)
		{
			do
			{
				EraseTree(tree, _Al, (std.pd*)(*(int*)((nint)_Rootnode + 8)));
				std.pd* node = _Rootnode;
				_Rootnode = (std.pd*)(*(int*)_Rootnode);
				FreeKeyedNode(_Al, node);
			}
			while (*(sbyte*)((nint)_Rootnode + 13) == 0);
		}
	}

	/// <summary>
	/// Bytes need no construction, so this is a plain memmove; the allocator argument is not used,
	/// and the result is one past the last byte written.
	/// </summary>
	internal static unsafe byte* UninitializedCopy(byte* _First, byte* _Last, byte* _Dest, std.fi* _Al)
	{
		int length = (int)((nint)_Last - (nint)_First);
		memmove((void*)_Dest, (void*)_First, (uint)length);
		return (byte*)(length + (nint)_Dest);
	}

	internal static unsafe byte* UninitializedMove(byte* _First, byte* _Last, byte* _Dest, std.fi* _Al)
	{
		int length = (int)((nint)_Last - (nint)_First);
		memmove((void*)_Dest, (void*)_First, (uint)length);
		return (byte*)(length + (nint)_Dest);
	}

	internal static unsafe void DeleteData(std.qr* holder)
	{
		// Runs DestroyData before releasing the 48-byte block, so owned members are cleaned up
		// while the object is still valid.
		Wrappers.mz.na* data = (Wrappers.mz.na*)(*(int*)holder);
		if (data != null)
		{
			DestroyData(data);
			delete((void*)data, 48u);
		}
	}

	internal static unsafe void DeleteData(std.qt* holder)
	{
		Wrappers.mw.mx* data = (Wrappers.mw.mx*)(*(int*)holder);
		if (data != null)
		{
			DestroyData(data);
			delete((void*)data, 48u);
		}
	}

	internal static unsafe uint CalculateGrowth(std.ey* vector, uint _Newsize)
	{
		// Same 1.5× growth rule as the 24-byte version, but counted in bytes and capped at
		// 2147483647. Example: a capacity of 100 grows to 150 unless more is requested.
		uint capacity = (uint)(*(int*)((nint)vector + 8) - *(int*)vector);
		uint half = capacity >> 1;
		if (capacity > 2147483647u - half)
		{
			return 2147483647u;
		}
		uint geometric = half + capacity;
		if (geometric < _Newsize)
		{
			return _Newsize;
		}
		return geometric;
	}

	internal static unsafe void FreeNode(std.qu* holder)
	{
		FreeNode((std.qp*)holder);
	}

	internal static unsafe void Destroy(std.qq* value)
	{
	}

	internal static unsafe void FreeNode(std.qp* holder)
	{
		uint node = (uint)(*(int*)((nint)holder + 4));
		if (node != 0u)
		{
			delete((void*)node, 52u);
		}
	}

	internal static unsafe byte* UninitializedCopyCount(byte* _First, uint _Count, byte* _Dest, std.fi* _Al)
	{
		CopyCount(_First, _Count, _Dest);
		return (byte*)((int)_Count + (nint)_Dest);
	}

	internal static unsafe byte* UninitializedCopyRange(byte* _First, byte* _Last, byte* _Dest, std.fi* _Al)
	{
		int length = (int)((nint)_Last - (nint)_First);
		memmove((void*)_Dest, (void*)_First, (uint)length);
		return (byte*)(length + (nint)_Dest);
	}

	internal static unsafe byte* CopyBackward(byte* _First, byte* _Last, byte* _Dest)
	{
		uint length = (uint)((nint)_Last - (nint)_First);
		// Places the bytes so that they end at _Dest, and returns the start of the copied block,
		// which is what backward copies chain on.
		return (byte*)memmove((void*)((nint)_Dest - (int)length), (void*)_First, length);
	}

	internal static unsafe byte* CopyForward(byte* _First, byte* _Last, byte* _Dest)
	{
		uint length = (uint)((nint)_Last - (nint)_First);
		memmove((void*)_Dest, (void*)_First, length);
		return (byte*)((int)length + (nint)_Dest);
	}

	internal static unsafe void FreeFontNode(std.pi* _Al, std.pb* _Ptr)
	{
		// The node's value starts at offset 16, and the item inside it at offset 4 of the value.
		// Its buffer is freed before the 40-byte node itself.
		std.oe* value = (std.oe*)((nint)_Ptr + 16);
		TFontItem* item = (TFontItem*)((nint)value + 4);
		uint buffer = (uint)(*(int*)((nint)item + 4));
		if (buffer != 0u)
		{
			FreeBlock(buffer);
		}
		delete((void*)_Ptr, 40u);
	}

	internal static unsafe void DeleteData(std.ra* holder)
	{
		Wrappers.nk.nl* data = (Wrappers.nk.nl*)(*(int*)holder);
		if (data != null)
		{
			DestroyData(data);
			delete((void*)data, 48u);
		}
	}

	internal static unsafe void Destroy(std.qz* value)
	{
	}

	internal static unsafe byte* CopyCount(byte* _First, uint _Count, byte* _Dest)
	{
		memmove((void*)_Dest, (void*)_First, _Count);
		return (byte*)((int)_Count + (nint)_Dest);
	}

	internal static unsafe std.qx* Assign(std.qx* target, std.qx* source)
	{
		*(int*)target = *(int*)source;
		return target;
	}

	internal static unsafe void RegisterAtExit()
	{
		// DestroyNilStringData is registered to run at process exit.
		_atexit_m((delegate*<void>)(&DestroyNilStringData));
	}

	/// <summary>
	/// Zeroes every field except the int at offset 12, which is set to 2, and returns the same
	/// pointer for chaining.
	/// </summary>
	internal static unsafe ATL.CNilStringData* InitNilStringData(ATL.CNilStringData* data)
	{
		*(int*)data = 0;
		*(int*)((nint)data + 12) = 2;
		*(int*)((nint)data + 4) = 0;
		*(int*)((nint)data + 8) = 0;
		*(short*)((nint)data + 16) = 0;
		*(short*)((nint)data + 18) = 0;
		return data;
	}
}
