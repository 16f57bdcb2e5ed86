internal partial class Module1
{
	internal static unsafe std.yk* InitVatDataIterator(std.yk *iterator, Protocol.CashRegisterVatData* _Parg, std._Container_base0* _Pvector)
	{
		*((int*)iterator) = *((int *) &_Parg);
		return iterator;
	}

	internal static unsafe std.ze* InitNodeIterator(std.ze *iterator, std.yv* _Pnode, std.yw* _Plist)
	{
		*((int*)iterator) = *((int *) &_Pnode);
		return iterator;
	}

	internal static unsafe std.pm* InitNodeIterator(std.pm *iterator, std.pf* _Pnode, std.pg* _Plist)
	{
		*((int*)iterator) = *((int *) &_Pnode);
		return iterator;
	}

	internal static unsafe std.po* GetNodeAllocator(std.ox *tree)
	{
		return ((std.po *) tree);
	}

	/// <summary>
	/// Replaces the contents of the vector at `vector` with _Newsize 104-byte elements read from
	/// _First. The vector keeps three words: the start of storage at offset 0, the end of the live
	/// elements at 4 and the end of capacity at 8. There are three cases: reallocate, assign then
	/// construct, or assign then destroy the surplus.
	/// </summary>
	internal static unsafe void AssignVatData(std.sp *vector, Protocol.CashRegisterVatData* _First, uint _Newsize)
	{
		int begin = *((int*)vector);
		// Capacity is counted in whole elements, so 1040 bytes of storage hold 10. If the new size
		// is larger, the old elements are cleared and new storage is reserved. All _Newsize
		// elements are then copy-constructed into raw memory, and the returned end becomes the new
		// last.
		if (_Newsize > ((uint)(*((int*)((nint)vector + 8)) - begin)) / 104)
		{
			// This call replaces the storage, so the copy that follows reads the new begin at
			// offset 0 again rather than the cached `begin`.
			ClearAndReserveVatData(vector, _Newsize);
			*((int*)((nint)vector + 4)) = (int) UninitializedCopyVatData(_First, _Newsize, (Protocol.CashRegisterVatData*)(*((int*)vector)), (std.sx *) vector);
		}
		else
		{
			Protocol.CashRegisterVatData* target;
			Protocol.CashRegisterVatData* source;
			Protocol.CashRegisterVatData* newLast;
			Protocol.CashRegisterVatData* oldLast;
			Protocol.CashRegisterVatData* current;
			int last = *((int*)((nint)vector + 4));
			// The live count comes from the byte distance divided by the element size, so
			// begin+312 against begin gives 3.
			uint _Count = (uint)(last - begin) / 104;
			// Growing within capacity: the live slots are assigned over and the remaining _Newsize
			// - _Count are constructed past the old last. For example, count 3 and new size 5 give
			// 3 assignments and 2 constructions, and last ends at begin+520.
			if (_Newsize > _Count)
			{
				target = (Protocol.CashRegisterVatData*) begin;
				if (target != (Protocol.CashRegisterVatData*) last)
				{
					// The loop ends when target reaches the current last. _First moves in step
					// with it, so afterwards it points at source element _Count, which is where
					// the uninitialized copy must start.
					do
					{
						CopyVatData(target, _First);
						target = (Protocol.CashRegisterVatData*)((nint)target + 104);
						_First = (Protocol.CashRegisterVatData*)((nint)_First + 104);
					} while (target != (Protocol.CashRegisterVatData*)(*((int*)((nint)vector + 4))));
				}
				*((int*)((nint)vector + 4)) = (int) UninitializedCopyVatData(_First, _Newsize - _Count, (Protocol.CashRegisterVatData*)(*((int*)((nint)vector + 4))), (std.sx *) vector);
			}
			else
			{
				// Shrinking or keeping the size: the new end is begin plus _Newsize*104, so a new
				// size of 2 gives begin+208.
				newLast = (Protocol.CashRegisterVatData*)((int)(_Newsize * 104) + begin);
				target = (Protocol.CashRegisterVatData*) begin;
				source = _First;
				// The guard is needed because the do-while would otherwise copy one element when
				// _Newsize is 0.
				if (_Newsize != 0)
				{
					uint remaining = _Newsize;
					do
					{
						CopyVatData(target, source);
						target = (Protocol.CashRegisterVatData*)((nint)target + 104);
						source = (Protocol.CashRegisterVatData*)((nint)source + 104);
						remaining = remaining - 1;
					} while (remaining != 0);
				}
				// The old last is read only after the copies. Every element between the new end
				// and the old end is destroyed, and then last is moved down to the new end.
				oldLast = (Protocol.CashRegisterVatData*)(*((int*)((nint)vector + 4)));
				current = newLast;
				while (current != oldLast)
				{
					DestroyVatData(current, 0);
					current = (Protocol.CashRegisterVatData*)((nint)current + 104);
				}
				*((int*)((nint)vector + 4)) = *((int *) &newLast);
			}
		}
	}

	/// <summary>
	/// Follows the same three-case scheme as AssignVatData for 52-byte elements. An assignment over
	/// a live element copies only its two strings, at offsets 4 and 28, through AssignString.
	/// </summary>
	internal static unsafe void AssignSupportedCommands(std.st *vector, Protocol.SupportedCommand* _First, uint _Newsize)
	{
		int begin = *((int*)vector);
		// Capacity is in 52-byte units, so a 520-byte block counts as 10 elements.
		if (_Newsize > ((uint)(*((int*)((nint)vector + 8)) - begin)) / 52)
		{
			ClearAndReserveSupportedCommands(vector, _Newsize);
			*((int*)((nint)vector + 4)) = (int) UninitializedCopySupportedCommands(_First, _Newsize, (Protocol.SupportedCommand*)(*((int*)vector)), (std.sy *) vector);
		}
		else
		{
			Protocol.SupportedCommand* target;
			Protocol.SupportedCommand* oldLast;
			Protocol.SupportedCommand* newLast;
			Protocol.SupportedCommand* current;
			int last = *((int*)((nint)vector + 4));
			uint _Count = (uint)(last - begin) / 52;
			// When the vector grows within capacity, the live elements are assigned first. After
			// that, the source pointer has moved past them, so the uninitialized copy constructs
			// only the tail.
			if (_Newsize > _Count)
			{
				target = (Protocol.SupportedCommand*) begin;
				if (target != (Protocol.SupportedCommand*) last)
				{
					do
					{
						AssignString((std.at*)((nint)target + 4), (std.at*)((nint)_First + 4));
						AssignString((std.at*)((nint)target + 28), (std.at*)((nint)_First + 28));
						target = (Protocol.SupportedCommand*)((nint)target + 52);
						_First = (Protocol.SupportedCommand*)((nint)_First + 52);
					} while (target != (Protocol.SupportedCommand*)(*((int*)((nint)vector + 4))));
				}
				*((int*)((nint)vector + 4)) = (int) UninitializedCopySupportedCommands(_First, _Newsize - _Count, (Protocol.SupportedCommand*)(*((int*)((nint)vector + 4))), (std.sy *) vector);
			}
			else
			{
				// The new end is begin+_Newsize*52, and CopySupportedCommands assigns exactly that
				// many elements from the front.
				newLast = (Protocol.SupportedCommand*)((int)(_Newsize * 52) + begin);
				CopySupportedCommands(_First, _Newsize, (Protocol.SupportedCommand*) begin);
				oldLast = (Protocol.SupportedCommand*)(*((int*)((nint)vector + 4)));
				current = newLast;
				// If the new size equals the current count, newLast equals oldLast and nothing is
				// destroyed.
				if (newLast != oldLast)
				{
					do
					{
						DestroySupportedCommand(current, 0);
						current = (Protocol.SupportedCommand*)((nint)current + 52);
					} while (current != oldLast);
				}
				*((int*)((nint)vector + 4)) = *((int *) &newLast);
			}
		}
	}

	/// <summary>
	/// Matches AssignSupportedCommands step for step. The only difference is that the shrink path
	/// calls CopySupportedCommandsFromArray, whose body as shown is the same as
	/// CopySupportedCommands.
	/// </summary>
	internal static unsafe void AssignSupportedCommandsFromArray(std.st *vector, Protocol.SupportedCommand* _First, uint _Newsize)
	{
		int begin = *((int*)vector);
		if (_Newsize > ((uint)(*((int*)((nint)vector + 8)) - begin)) / 52)
		{
			ClearAndReserveSupportedCommands(vector, _Newsize);
			*((int*)((nint)vector + 4)) = (int) UninitializedCopySupportedCommands(_First, _Newsize, (Protocol.SupportedCommand*)(*((int*)vector)), (std.sy *) vector);
		}
		else
		{
			Protocol.SupportedCommand* target;
			Protocol.SupportedCommand* oldLast;
			Protocol.SupportedCommand* newLast;
			Protocol.SupportedCommand* current;
			int last = *((int*)((nint)vector + 4));
			uint _Count = (uint)(last - begin) / 52;
			if (_Newsize > _Count)
			{
				target = (Protocol.SupportedCommand*) begin;
				if (target != (Protocol.SupportedCommand*) last)
				{
					do
					{
						AssignString((std.at*)((nint)target + 4), (std.at*)((nint)_First + 4));
						AssignString((std.at*)((nint)target + 28), (std.at*)((nint)_First + 28));
						target = (Protocol.SupportedCommand*)((nint)target + 52);
						_First = (Protocol.SupportedCommand*)((nint)_First + 52);
					} while (target != (Protocol.SupportedCommand*)(*((int*)((nint)vector + 4))));
				}
				*((int*)((nint)vector + 4)) = (int) UninitializedCopySupportedCommands(_First, _Newsize - _Count, (Protocol.SupportedCommand*)(*((int*)((nint)vector + 4))), (std.sy *) vector);
			}
			else
			{
				newLast = (Protocol.SupportedCommand*)((int)(_Newsize * 52) + begin);
				// Assigns the first _Newsize elements. The elements left between newLast and the
				// old last are destroyed below.
				CopySupportedCommandsFromArray(_First, _Newsize, (Protocol.SupportedCommand*) begin);
				oldLast = (Protocol.SupportedCommand*)(*((int*)((nint)vector + 4)));
				current = newLast;
				if (newLast != oldLast)
				{
					do
					{
						DestroySupportedCommand(current, 0);
						current = (Protocol.SupportedCommand*)((nint)current + 52);
					} while (current != oldLast);
				}
				*((int*)((nint)vector + 4)) = *((int *) &newLast);
			}
		}
	}

	/// <summary>
	/// Follows the same three-case assignment as AssignVatData for 72-byte tax items. Each
	/// assignment over a live element goes through CopyTaxItem.
	/// </summary>
	internal static unsafe void AssignTaxItems(std.su *vector, Protocol.FiscalRegisterTaxItem* _First, uint _Newsize)
	{
		int begin = *((int*)vector);
		// Capacity in 72-byte units: 720 bytes of storage hold 10 items.
		if (_Newsize > ((uint)(*((int*)((nint)vector + 8)) - begin)) / 72)
		{
			ClearAndReserveTaxItems(vector, _Newsize);
			*((int*)((nint)vector + 4)) = (int) UninitializedCopyTaxItems(_First, _Newsize, (Protocol.FiscalRegisterTaxItem*)(*((int*)vector)), (std.sz *) vector);
		}
		else
		{
			Protocol.FiscalRegisterTaxItem* target;
			Protocol.FiscalRegisterTaxItem* source;
			Protocol.FiscalRegisterTaxItem* newLast;
			Protocol.FiscalRegisterTaxItem* oldLast;
			Protocol.FiscalRegisterTaxItem* current;
			int last = *((int*)((nint)vector + 4));
			uint _Count = (uint)(last - begin) / 72;
			// Growing within capacity: for example, 2 live items and a new size of 4 give 2
			// CopyTaxItem calls and then 2 constructions at the old last.
			if (_Newsize > _Count)
			{
				target = (Protocol.FiscalRegisterTaxItem*) begin;
				if (target != (Protocol.FiscalRegisterTaxItem*) last)
				{
					do
					{
						CopyTaxItem(target, _First);
						target = (Protocol.FiscalRegisterTaxItem*)((nint)target + 72);
						_First = (Protocol.FiscalRegisterTaxItem*)((nint)_First + 72);
					} while (target != (Protocol.FiscalRegisterTaxItem*)(*((int*)((nint)vector + 4))));
				}
				*((int*)((nint)vector + 4)) = (int) UninitializedCopyTaxItems(_First, _Newsize - _Count, (Protocol.FiscalRegisterTaxItem*)(*((int*)((nint)vector + 4))), (std.sz *) vector);
			}
			else
			{
				newLast = (Protocol.FiscalRegisterTaxItem*)((int)(_Newsize * 72) + begin);
				target = (Protocol.FiscalRegisterTaxItem*) begin;
				source = _First;
				// A new size of zero skips the copy, and every live item is then destroyed by the
				// loop below.
				if (_Newsize != 0)
				{
					uint remaining = _Newsize;
					do
					{
						CopyTaxItem(target, source);
						target = (Protocol.FiscalRegisterTaxItem*)((nint)target + 72);
						source = (Protocol.FiscalRegisterTaxItem*)((nint)source + 72);
						remaining = remaining - 1;
					} while (remaining != 0);
				}
				// Items from newLast up to the old last are destroyed one by one before last is
				// lowered.
				oldLast = (Protocol.FiscalRegisterTaxItem*)(*((int*)((nint)vector + 4)));
				current = newLast;
				while (current != oldLast)
				{
					DestroyTaxItem(current, 0);
					current = (Protocol.FiscalRegisterTaxItem*)((nint)current + 72);
				}
				*((int*)((nint)vector + 4)) = *((int *) &newLast);
			}
		}
	}

	/// <summary>
	/// Appends one 56-byte element to the vector and returns a pointer to it. If spare capacity
	/// exists (last differs from end), the element is written in place. Otherwise the reallocating
	/// path is taken.
	/// </summary>
	internal static unsafe Protocol.FiscalRegisterPaymentTypeInfo* AppendPaymentTypeInfo(std.sv *vector, Protocol.FiscalRegisterPaymentTypeInfo* _Obj)
	{
		uint last = *((uint *) ((nint)vector + 4));
		if ((int)last != *((int*)((nint)vector + 8)))
		{
			CopyPaymentTypeInfo((Protocol.FiscalRegisterPaymentTypeInfo*)(*((int*)((nint)vector + 4))), _Obj);
			// Last is read again after the copy, and the value read is both the returned element
			// address and the base for the +56 advance.
			int appended = *((int*)((nint)vector + 4));
			*((int*)((nint)vector + 4)) = appended + 56;
			return (Protocol.FiscalRegisterPaymentTypeInfo*) appended;
		}
		// When the storage is full, EmplacePaymentTypeReallocate receives the current end as the
		// insertion position, and its result is returned unchanged.
		return EmplacePaymentTypeReallocate(vector, (Protocol.FiscalRegisterPaymentTypeInfo*) last, _Obj);
	}

	/// <summary>
	/// Walks the half-open range [_First, _Last) in 56-byte steps and destroys each element. An
	/// empty range does nothing.
	/// </summary>
	internal static unsafe void DestroyPaymentTypeInfos(Protocol.FiscalRegisterPaymentTypeInfo* _First, Protocol.FiscalRegisterPaymentTypeInfo* _Last, std.ta *_Al)
	{
		if (_First != _Last)
		{
			do
			{
				DestroyPaymentTypeInfo(_First, 0);
				_First = (Protocol.FiscalRegisterPaymentTypeInfo*)((nint)_First + 56);
			} while (_First != _Last);
		}
	}

	/// <summary>
	/// Allocates one 44-byte node and points its three link words, at offsets 0, 4 and 8, at the
	/// node itself. It then sets the bytes at 12 and 13 to 1. EraseSubtree stops when the byte at
	/// 13 is nonzero, so walking the tree ends at this node.
	/// </summary>
	internal static unsafe std.yz* CreateHeadNode(std.zh *_Al)
	{
		std.yz *head = (std.yz *) AllocateNodes(_Al, 1);
		*((int*)head) = *((int *) &head);
		*((int*)((nint)head + 4)) = *((int *) &head);
		*((int*)((nint)head + 8)) = *((int *) &head);
		*((sbyte*)((nint)head + 12)) = 1;
		*((sbyte*)((nint)head + 13)) = 1;
		return head;
	}

	/// <summary>
	/// Works the same way for the 48-byte node type. It is the head that EraseSubtree on std.pg
	/// trees stops at.
	/// </summary>
	internal static unsafe std.pf* CreateHeadNode(std.po *_Al)
	{
		std.pf *head = (std.pf *) AllocateNodes(_Al, 1);
		*((int*)head) = *((int *) &head);
		*((int*)((nint)head + 4)) = *((int *) &head);
		*((int*)((nint)head + 8)) = *((int *) &head);
		*((sbyte*)((nint)head + 12)) = 1;
		*((sbyte*)((nint)head + 13)) = 1;
		return head;
	}

	/// <summary>
	/// Copies a 104-byte element. The first 72 bytes are copied through CopyTaxItem, so the string
	/// members are assigned rather than copied bit for bit. Two byte-and-double pairs at offsets
	/// 72/80 and 88/96 are then copied directly. Returns target.
	/// </summary>
	internal static unsafe Protocol.CashRegisterVatData* CopyVatData(Protocol.CashRegisterVatData* target, Protocol.CashRegisterVatData* source)
	{
		CopyTaxItem((Protocol.FiscalRegisterTaxItem*) target, (Protocol.FiscalRegisterTaxItem*) source);
		*((byte*)((nint)target + 72)) = *((byte*)((nint)source + 72));
		*((double*)((nint)target + 80)) = *((double*)((nint)source + 80));
		*((byte*)((nint)target + 88)) = *((byte*)((nint)source + 88));
		*((double*)((nint)target + 96)) = *((double*)((nint)source + 96));
		return target;
	}

	/// <summary>
	/// The strings at offsets 8 and 40 go through AssignString, so each target string manages its
	/// own buffer. The double at 32 and the bytes at 64 and 65 are plain copies.
	/// </summary>
	internal static unsafe Protocol.FiscalRegisterTaxItem* CopyTaxItem(Protocol.FiscalRegisterTaxItem* target, Protocol.FiscalRegisterTaxItem* source)
	{
		AssignString((std.at*)((nint)target + 8), (std.at*)((nint)source + 8));
		*((double*)((nint)target + 32)) = *((double*)((nint)source + 32));
		AssignString((std.at*)((nint)target + 40), (std.at*)((nint)source + 40));
		*((byte*)((nint)target + 64)) = *((byte*)((nint)source + 64));
		*((byte*)((nint)target + 65)) = *((byte*)((nint)source + 65));
		return target;
	}

	/// <summary>
	/// The word at offset 4 is the owned pointer, and the word at 0 is passed along to Deallocate.
	/// A zero pointer means nothing is held, so nothing is freed.
	/// </summary>
	internal static unsafe void ReleaseOwnedPointer(std.zk *holder)
	{
		uint owned = *((uint *) ((nint)holder + 4));
		if (owned != 0)
		{
			Deallocate(owned, *((int*)holder));
		}
	}

	/// <summary>
	/// The settings pointer sits at offset 12 of the holder. When it is set, the settings are
	/// destroyed and then their 168 bytes are freed, in that order. A null pointer is skipped.
	/// </summary>
	internal static unsafe void DestroyDriverSettingsHolder(std.zz *holder)
	{
		SparkDriverSettings* settings = (SparkDriverSettings*)(*((int*)((nint)holder + 12)));
		if (settings != null)
		{
			DestroySparkDriverSettings(settings);
			delete(settings, 168);
		}
	}

	/// <summary>
	/// Same as DestroyDriverSettingsHolder, but here the pointer is the first word of the holder.
	/// </summary>
	internal static unsafe void DestroyDriverSettingsPointer(std.aaa *holder)
	{
		SparkDriverSettings* settings = (SparkDriverSettings*)(*((int*)holder));
		if (settings != null)
		{
			DestroySparkDriverSettings(settings);
			delete(settings, 168);
		}
	}

	internal static unsafe std.yv* AllocateNodes(std.zf *allocator, uint _Count)
	{
		uint size;
		if (_Count > 178956970)
		{
			ThrowLengthError();
		}
		size = _Count * 24;
		return (std.yv *) ((size < 4096) ? ((size != 0) ? (void*) @new(size) : null) : (void*) AllocateLargeBlock(size));
	}

	internal static unsafe std.yx* AllocateNodes(std.zg *allocator, uint _Count)
	{
		uint size;
		if (_Count > 178956970)
		{
			ThrowLengthError();
		}
		size = _Count * 24;
		return (std.yx *) ((size < 4096) ? ((size != 0) ? (void*) @new(size) : null) : (void*) AllocateLargeBlock(size));
	}

	internal static unsafe std.yz* AllocateNodes(std.zh *allocator, uint _Count)
	{
		uint size;
		if (_Count > 97612893)
		{
			ThrowLengthError();
		}
		size = _Count * 44;
		return (std.yz *) ((size < 4096) ? ((size != 0) ? (void*) @new(size) : null) : (void*) AllocateLargeBlock(size));
	}

	internal static unsafe std.wm* AllocateNodes(std.zi *allocator, uint _Count)
	{
		uint size;
		if (_Count > 97612893)
		{
			ThrowLengthError();
		}
		size = _Count * 44;
		return (std.wm *) ((size < 4096) ? ((size != 0) ? (void*) @new(size) : null) : (void*) AllocateLargeBlock(size));
	}

	/// <summary>
	/// 48-byte nodes: 89478485*48 = 4294967280 is the last size that fits in 32 bits.
	/// </summary>
	internal static unsafe std.pf* AllocateNodes(std.po *allocator, uint _Count)
	{
		uint size;
		if (_Count > 89478485)
		{
			ThrowLengthError();
		}
		size = _Count * 48;
		return (std.pf *) ((size < 4096) ? ((size != 0) ? (void*) @new(size) : null) : (void*) AllocateLargeBlock(size));
	}

	/// <summary>
	/// Forwards to FreeNode, which reads the node pointer from offset 4 of the holder.
	/// </summary>
	internal static unsafe void DestroyNodeHolder(std.qd *holder)
	{
		FreeNode((std.ps *) holder);
	}

	internal static unsafe void DestroyNodeHolder(std.aab *holder)
	{
		FreeNode((std.zm *) holder);
	}

	/// <summary>
	/// Empty body: calling these overloads has no effect on the value.
	/// </summary>
	internal static unsafe void DestroyTrivial(std.zn *value)
	{
	}

	internal static unsafe void DestroyTrivial(std.zp *value)
	{
	}

	internal static unsafe void DestroyTrivial(std.zr *value)
	{
	}

	internal static unsafe void DestroyTrivial(std.zt *value)
	{
	}

	internal static unsafe void DestroyTrivial(std.zv *value)
	{
	}

	internal static unsafe void DestroyTrivial(std.zz *value)
	{
	}

	/// <summary>
	/// Frees the 48-byte node whose pointer is at offset 4 of the holder. A zero pointer is
	/// skipped.
	/// </summary>
	internal static unsafe void FreeNode(std.ps *holder)
	{
		uint node = *((uint *) ((nint)holder + 4));
		if (node != 0)
		{
			delete((void*) node, 48);
		}
	}

	/// <summary>
	/// Same as the other FreeNode overloads, with a 44-byte node.
	/// </summary>
	internal static unsafe void FreeNode(std.zm *holder)
	{
		uint node = *((uint *) ((nint)holder + 4));
		if (node != 0)
		{
			delete((void*) node, 44);
		}
	}

	/// <summary>
	/// Installs fresh storage for _Newcapacity 104-byte elements. Begin and last both point at the
	/// start, so the vector is empty, and end is start+_Newcapacity*104 (a capacity of 3 gives
	/// start+312). The old pointers are overwritten without being freed, so the caller must release
	/// the old storage first.
	/// </summary>
	internal static unsafe void BuyVatDataStorage(std.sp *vector, uint _Newcapacity)
	{
		int storage = (int) AllocateVatData((std.sx *) vector, _Newcapacity);
		*((int*)vector) = storage;
		*((int*)((nint)vector + 4)) = storage;
		*((int*)((nint)vector + 8)) = (int)((int)_Newcapacity * 104 + (nint)storage);
	}

	/// <summary>
	/// Same installation for 24-byte elements: a capacity of 4 puts end at start+96.
	/// </summary>
	internal static unsafe void BuyStringStorage(std.fb *vector, uint _Newcapacity)
	{
		int storage = (int) Allocate((std.fz *) vector, _Newcapacity);
		*((int*)vector) = storage;
		*((int*)((nint)vector + 4)) = storage;
		*((int*)((nint)vector + 8)) = (int)((int)_Newcapacity * 24 + (nint)storage);
	}

	/// <summary>
	/// Same installation for 52-byte elements.
	/// </summary>
	internal static unsafe void BuySupportedCommandStorage(std.st *vector, uint _Newcapacity)
	{
		int storage = (int) AllocateSupportedCommands((std.sy *) vector, _Newcapacity);
		*((int*)vector) = storage;
		*((int*)((nint)vector + 4)) = storage;
		*((int*)((nint)vector + 8)) = (int)((int)_Newcapacity * 52 + (nint)storage);
	}

	/// <summary>
	/// Computes the next capacity as 1.5 times the current one, but never less than _Newsize. For
	/// example, capacity 10 gives 15, and a request for 20 returns 20. The check is written as
	/// capacity &gt; max - half so that half + capacity is never computed when it would exceed the
	/// 82595524 ceiling.
	/// </summary>
	internal static unsafe uint CalculateSupportedCommandGrowth(std.st *vector, uint _Newsize)
	{
		uint capacity = ((uint)(*((int*)((nint)vector + 8)) - *((int*)vector))) / 52;
		uint grown;
		uint half = capacity >> 1;
		if (capacity > 82595524 - half)
		{
			return 82595524;
		}
		grown = half + capacity;
		if (grown < _Newsize)
		{
			return _Newsize;
		}
		return grown;
	}

	/// <summary>
	/// Same installation for 72-byte elements: a capacity of 2 puts end at start+144.
	/// </summary>
	internal static unsafe void BuyTaxItemStorage(std.su *vector, uint _Newcapacity)
	{
		int storage = (int) AllocateTaxItems((std.sz *) vector, _Newcapacity);
		*((int*)vector) = storage;
		*((int*)((nint)vector + 4)) = storage;
		*((int*)((nint)vector + 8)) = (int)((int)_Newcapacity * 72 + (nint)storage);
	}

	/// <summary>
	/// Moves a two-word pointer pair out of _Right into target. The first word is shifted by 56
	/// bytes (0x1000 becomes 0x1038). A null pointer stays null instead of becoming 56. _Right is
	/// zeroed afterwards so only target holds the pair.
	/// </summary>
	internal static unsafe void MoveConvertPointer(std.oc *target, std.zd *_Right)
	{
		uint converted;
		uint source = *((uint *) _Right);
		if (source != 0)
		{
			converted = source + 56;
		}
		else
		{
			converted = 0;
		}
		*((int*)target) = (int) converted;
		*((int*)((nint)target + 4)) = *((int*)((nint)_Right + 4));
		*((int*)_Right) = 0;
		*((int*)((nint)_Right + 4)) = 0;
	}

	/// <summary>
	/// Same move and null-preserving 56-byte shift as the other overload.
	/// </summary>
	internal static unsafe void MoveConvertPointer(std.oc *target, std.zb *_Right)
	{
		uint converted;
		uint source = *((uint *) _Right);
		if (source != 0)
		{
			converted = source + 56;
		}
		else
		{
			converted = 0;
		}
		*((int*)target) = (int) converted;
		*((int*)((nint)target + 4)) = *((int*)((nint)_Right + 4));
		*((int*)_Right) = 0;
		*((int*)((nint)_Right + 4)) = 0;
	}

	/// <summary>
	/// Frees every node below _Rootnode. The link at offset 8 is handled by recursion and the link
	/// at offset 0 by the loop, so the recursion depth follows only one side. The next link is read
	/// before the node is deleted. Stops at any node whose byte at 13 is nonzero, such as the head.
	/// </summary>
	internal static unsafe void EraseSubtree(std.yw *tree, std.zf *_Al, std.yv* _Rootnode)
	{
		if (*((sbyte*)((nint)_Rootnode + 13)) == 0)
		{
			do
			{
				EraseSubtree(tree, _Al, *((std.yv**)((nint)_Rootnode + 8)));
				std.yv *node = _Rootnode;
				_Rootnode = *((std.yv**)((nint)_Rootnode));
				delete(((void*) node), 24);
			} while (*((sbyte*)((nint)_Rootnode + 13)) == 0);
		}
	}

	/// <summary>
	/// Same walk as the other EraseSubtree overloads, but each node is released through
	/// FreeBstrListNode.
	/// </summary>
	internal static unsafe void EraseSubtree(std.yy *tree, std.zg *_Al, std.yx* _Rootnode)
	{
		if (*((sbyte*)((nint)_Rootnode + 13)) == 0)
		{
			do
			{
				EraseSubtree(tree, _Al, *((std.yx**)((nint)_Rootnode + 8)));
				std.yx *node = _Rootnode;
				_Rootnode = *((std.yx**)((nint)_Rootnode));
				FreeBstrListNode(_Al, node);
			} while (*((sbyte*)((nint)_Rootnode + 13)) == 0);
		}
	}

	/// <summary>
	/// Same walk, with each node released through FreeKeyedNode.
	/// </summary>
	internal static unsafe void EraseSubtree(std.za *tree, std.zh *_Al, std.yz* _Rootnode)
	{
		if (*((sbyte*)((nint)_Rootnode + 13)) == 0)
		{
			do
			{
				EraseSubtree(tree, _Al, *((std.yz**)((nint)_Rootnode + 8)));
				std.yz *node = _Rootnode;
				_Rootnode = *((std.yz**)((nint)_Rootnode));
				FreeKeyedNode(_Al, node);
			} while (*((sbyte*)((nint)_Rootnode + 13)) == 0);
		}
	}

	/// <summary>
	/// Same walk and release as the std.za overload, for the std.wm node type.
	/// </summary>
	internal static unsafe void EraseSubtree(std.wn *tree, std.zi *_Al, std.wm* _Rootnode)
	{
		if (*((sbyte*)((nint)_Rootnode + 13)) == 0)
		{
			do
			{
				EraseSubtree(tree, _Al, *((std.wm**)((nint)_Rootnode + 8)));
				std.wm *node = _Rootnode;
				_Rootnode = *((std.wm**)((nint)_Rootnode));
				FreeKeyedNode(_Al, node);
			} while (*((sbyte*)((nint)_Rootnode + 13)) == 0);
		}
	}

	/// <summary>
	/// Assigns _Count elements from _First to _Dest and returns the position just past the last
	/// element written. A count of 0 returns _Dest unchanged.
	/// </summary>
	internal static unsafe Protocol.SupportedCommand* CopySupportedCommands(Protocol.SupportedCommand* _First, uint _Count, Protocol.SupportedCommand* _Dest)
	{
		if (_Count != 0)
		{
			// sourceField points at offset 28 of each source element, so sourceField-24 is that
			// element's string at offset 4.
			Protocol.SupportedCommand* sourceField = (Protocol.SupportedCommand*)((nint)_First + 28);
			do
			{
				AssignString((std.at*)((nint)_Dest + 4), (std.at*)((nint)sourceField - 24));
				AssignString((std.at*)((nint)_Dest + 28), (std.at*)sourceField);
				_Dest = (Protocol.SupportedCommand*)((nint)_Dest + 52);
				sourceField = (Protocol.SupportedCommand*)((nint)sourceField + 52);
			} while ((_Count = _Count - 1) != 0);
		}
		return _Dest;
	}

	/// <summary>
	/// Body identical to CopySupportedCommands.
	/// </summary>
	internal static unsafe Protocol.SupportedCommand* CopySupportedCommandsFromArray(Protocol.SupportedCommand* _First, uint _Count, Protocol.SupportedCommand* _Dest)
	{
		if (_Count != 0)
		{
			Protocol.SupportedCommand* sourceField = (Protocol.SupportedCommand*)((nint)_First + 28);
			do
			{
				AssignString((std.at*)((nint)_Dest + 4), (std.at*)((nint)sourceField - 24));
				AssignString((std.at*)((nint)_Dest + 28), (std.at*)sourceField);
				_Dest = (Protocol.SupportedCommand*)((nint)_Dest + 52);
				sourceField = (Protocol.SupportedCommand*)((nint)sourceField + 52);
			} while ((_Count = _Count - 1) != 0);
		}
		return _Dest;
	}

	/// <summary>
	/// Same walk as the other EraseSubtree overloads for the 48-byte node type, with each node
	/// freed through FreeMapNode.
	/// </summary>
	internal static unsafe void EraseSubtree(std.pg *tree, std.po *_Al, std.pf* _Rootnode)
	{
		if (*((sbyte*)((nint)_Rootnode + 13)) == 0)
		{
			do
			{
				EraseSubtree(tree, _Al, *((std.pf**)((nint)_Rootnode + 8)));
				std.pf *node = _Rootnode;
				_Rootnode = *((std.pf**)((nint)_Rootnode));
				FreeMapNode(_Al, node);
			} while (*((sbyte*)((nint)_Rootnode + 13)) == 0);
		}
	}

	internal static unsafe void DestroyNodeHolder(std.aaj *holder)
	{
		FreeNode((std.aak *) holder);
	}

	/// <summary>
	/// The range holds its first element at offset 0 and its end at offset 4. Each 52-byte element
	/// in [first, end) is destroyed, and an empty range does nothing.
	/// </summary>
	internal static unsafe void DestroySupportedCommands(std.aal *range)
	{
		Protocol.SupportedCommand* current;
		Protocol.SupportedCommand* last = *((Protocol.SupportedCommand**)((nint)range + 4));
		current = *((Protocol.SupportedCommand**)range);
		if (current != last)
		{
			do
			{
				DestroySupportedCommand(current, 0);
				current = (Protocol.SupportedCommand*)((nint)current + 52);
			} while (current != last);
		}
	}

	/// <summary>
	/// 52-byte elements: 82595524*52 = 4294967248 is the last size that fits in 32 bits. This is
	/// the same ceiling CalculateSupportedCommandGrowth returns.
	/// </summary>
	internal static unsafe Protocol.SupportedCommand* AllocateSupportedCommands(std.sy *allocator, uint _Count)
	{
		uint size;
		if (_Count > 82595524)
		{
			ThrowLengthError();
		}
		size = _Count * 52;
		return (Protocol.SupportedCommand *) ((size < 4096) ? ((size != 0) ? (void*) @new(size) : null) : (void*) AllocateLargeBlock(size));
	}

	/// <summary>
	/// Grows capacity by half for 56-byte elements, capped at 76695844 (76695844*56 = 4294967264).
	/// For example, capacity 4 gives 6, and a request for 9 returns 9.
	/// </summary>
	internal static unsafe uint CalculatePaymentTypeGrowth(std.sv *vector, uint _Newsize)
	{
		uint capacity = ((uint)(*((int*)((nint)vector + 8)) - *((int*)vector))) / 56;
		uint grown;
		uint half = capacity >> 1;
		if (capacity > 76695844 - half)
		{
			return 76695844;
		}
		grown = half + capacity;
		if (grown < _Newsize)
		{
			return _Newsize;
		}
		return grown;
	}

	internal static unsafe void DestroyNodeHolder(std.aaq *holder)
	{
		FreeNode((std.aag *) holder);
	}

	internal static unsafe void DestroyNodeHolder(std.aar *holder)
	{
		FreeNode((std.aai *) holder);
	}

	internal static unsafe void DestroyNodeHolder(std.aas *holder)
	{
		FreeNode((std.aak *) holder);
	}

	internal static unsafe void DestroyTrivial(std.aam *value)
	{
	}

	internal static unsafe void DestroyTrivial(std.aao *value)
	{
	}

	/// <summary>
	/// Frees a 44-byte node at offset 4; zero is skipped.
	/// </summary>
	internal static unsafe void FreeNode(std.aag *holder)
	{
		uint node = *((uint *) ((nint)holder + 4));
		if (node != 0)
		{
			delete((void*) node, 44);
		}
	}

	/// <summary>
	/// Frees a 24-byte node at offset 4; zero is skipped.
	/// </summary>
	internal static unsafe void FreeNode(std.aai *holder)
	{
		uint node = *((uint *) ((nint)holder + 4));
		if (node != 0)
		{
			delete((void*) node, 24);
		}
	}

	internal static unsafe void FreeNode(std.aak *holder)
	{
		uint node = *((uint *) ((nint)holder + 4));
		if (node != 0)
		{
			delete((void*) node, 24);
		}
	}

	/// <summary>
	/// Three-way partition of 520-byte elements by the string key at offset 56, in ascending order.
	/// Afterwards [_First, pf) holds smaller keys, [pf, pl) keys equal to the pivot, and [pl,
	/// _Last) larger keys. All comparisons here call CompareStrings directly; _Pred is passed only
	/// to GuessChequeSaleMedian.
	/// </summary>
	internal static unsafe std.aat* PartitionChequeSales(std.aat *result, Protocol.ChequeSale* _First, Protocol.ChequeSale* _Last, o.__l43.xt _Pred)
	{
		Protocol.ChequeSale* partitionFirst;
		Protocol.ChequeSale* partitionLast;
		Protocol.ChequeSale* greaterFirst;
		Protocol.ChequeSale* lessLast;
		Protocol.ChequeSale* lessCheck;
		Protocol.ChequeSale* previousKey;
		// Middle is the element at index count/2. For 7 elements (3640 bytes), the index is 3 and
		// middle is _First+1560.
		Protocol.ChequeSale* middle = (Protocol.ChequeSale*)((((nint)_Last - (nint)_First) / 520 >> 1) * 520 + (nint)_First);
		GuessChequeSaleMedian(_First, middle, (Protocol.ChequeSale*)((nint)_Last - 520), _Pred);
		partitionFirst = middle;
		partitionLast = (Protocol.ChequeSale*)((nint)middle + 520);
		if (_First < middle)
		{
			// middle-464 is the key field of the element before middle (−520+56). The loop
			// compares that key with the next element's key and widens the equal range leftwards
			// while they match.
			previousKey = (Protocol.ChequeSale*)((nint)middle - 464);
			while (!(CompareStrings((std.at*)((nint)previousKey + 520), (std.at*)previousKey) > 0) && !(CompareStrings((std.at*)previousKey, (std.at*)((nint)previousKey + 520)) > 0))
			{
				partitionFirst = (Protocol.ChequeSale*)((nint)partitionFirst - 520);
				previousKey = (Protocol.ChequeSale*)((nint)previousKey - 520);
				if (_First >= partitionFirst)
				{
					break;
				}
			}
		}
		if (partitionLast < _Last)
		{
			// nextKey is the key of the element at partitionLast. The equal range widens
			// rightwards while that key equals the pivot key, and it stops at _Last.
			Protocol.ChequeSale* nextKey = (Protocol.ChequeSale*)((nint)partitionLast + 56);
			while (!(CompareStrings((std.at*)((nint)partitionFirst + 56), (std.at*)nextKey) > 0) && !(CompareStrings((std.at*)nextKey, (std.at*)((nint)partitionFirst + 56)) > 0))
			{
				partitionLast = (Protocol.ChequeSale*)((nint)partitionLast + 520);
				nextKey = (Protocol.ChequeSale*)((nint)nextKey + 520);
				if (partitionLast >= _Last)
				{
					break;
				}
			}
		}
		greaterFirst = partitionLast;
		lessLast = partitionFirst;
		while (true)
		{
			// Scans right: larger keys are passed over, equal keys are swapped into the end of the
			// equal range, and the scan stops at the first smaller key.
			while (greaterFirst < _Last)
			{
				if (!(CompareStrings((std.at*)((nint)greaterFirst + 56), (std.at*)((nint)partitionFirst + 56)) > 0))
				{
					if (CompareStrings((std.at*)((nint)partitionFirst + 56), (std.at*)((nint)greaterFirst + 56)) > 0)
					{
						break;
					}
					if (partitionLast != greaterFirst)
					{
						SwapChequeSales(partitionLast, greaterFirst);
						partitionLast = (Protocol.ChequeSale*)((nint)partitionLast + 520);
					}
					else
					{
						partitionLast = (Protocol.ChequeSale*)((nint)partitionLast + 520);
					}
				}
				greaterFirst = (Protocol.ChequeSale*)((nint)greaterFirst + 520);
			}
			// Scans left in mirror image: smaller keys are passed over, equal keys join the front
			// of the equal range, and the scan stops at the first larger key.
			if (_First < lessLast)
			{
				lessCheck = (Protocol.ChequeSale*)((nint)lessLast - 520);
				do
				{
					if (!(CompareStrings((std.at*)((nint)partitionFirst + 56), (std.at*)((nint)lessCheck + 56)) > 0))
					{
						if (CompareStrings((std.at*)((nint)lessCheck + 56), (std.at*)((nint)partitionFirst + 56)) > 0)
						{
							break;
						}
						partitionFirst = (Protocol.ChequeSale*)((nint)partitionFirst - 520);
						if (partitionFirst != lessCheck)
						{
							SwapChequeSales(partitionFirst, lessCheck);
						}
					}
					lessLast = (Protocol.ChequeSale*)((nint)lessLast - 520);
					lessCheck = (Protocol.ChequeSale*)((nint)lessCheck - 520);
				} while (_First < lessLast);
			}
			// The left side is exhausted. If the right side is too, the partition is complete.
			// Otherwise the smaller element at greaterFirst is moved in front of the equal range:
			// two swaps shift that range right by one slot.
			if (lessLast == _First)
			{
				if (greaterFirst == _Last)
				{
					break;
				}
				if (partitionLast != greaterFirst)
				{
					SwapChequeSales(partitionFirst, partitionLast);
				}
				partitionLast = (Protocol.ChequeSale*)((nint)partitionLast + 520);
				SwapChequeSales(partitionFirst, greaterFirst);
				partitionFirst = (Protocol.ChequeSale*)((nint)partitionFirst + 520);
				greaterFirst = (Protocol.ChequeSale*)((nint)greaterFirst + 520);
			}
			else if (greaterFirst == _Last)
			{
				lessLast = (Protocol.ChequeSale*)((nint)lessLast - 520);
				partitionFirst = (Protocol.ChequeSale*)((nint)partitionFirst - 520);
				if (lessLast != partitionFirst)
				{
					SwapChequeSales(lessLast, partitionFirst);
				}
				partitionLast = (Protocol.ChequeSale*)((nint)partitionLast - 520);
				SwapChequeSales(partitionFirst, partitionLast);
			}
			else
			{
				// Both scans stopped on misplaced elements: swapping them puts each on its correct
				// side.
				lessLast = (Protocol.ChequeSale*)((nint)lessLast - 520);
				SwapChequeSales(greaterFirst, lessLast);
				greaterFirst = (Protocol.ChequeSale*)((nint)greaterFirst + 520);
			}
		}
		*((int*)result) = *((int *) &partitionFirst);
		*((int*)((nint)result + 4)) = *((int *) &partitionLast);
		// result receives pf at offset 0 and pl at offset 4, the bounds of the equal-key range.
		return result;
	}

	/// <summary>
	/// Same partition as the other overload. Only the predicate type handed to
	/// GuessChequeSaleMedian differs.
	/// </summary>
	internal static unsafe std.aat* PartitionChequeSales(std.aat *result, Protocol.ChequeSale* _First, Protocol.ChequeSale* _Last, l.__l2.xu _Pred)
	{
		Protocol.ChequeSale* partitionFirst;
		Protocol.ChequeSale* partitionLast;
		Protocol.ChequeSale* greaterFirst;
		Protocol.ChequeSale* lessLast;
		Protocol.ChequeSale* lessCheck;
		Protocol.ChequeSale* previousKey;
		// Element index count/2: with 2 elements (1040 bytes) middle is _First+520, and the median
		// guess covers indices 0, 1 and 1.
		Protocol.ChequeSale* middle = (Protocol.ChequeSale*)((((nint)_Last - (nint)_First) / 520 >> 1) * 520 + (nint)_First);
		GuessChequeSaleMedian(_First, middle, (Protocol.ChequeSale*)((nint)_Last - 520), _Pred);
		partitionFirst = middle;
		partitionLast = (Protocol.ChequeSale*)((nint)middle + 520);
		if (_First < middle)
		{
			previousKey = (Protocol.ChequeSale*)((nint)middle - 464);
			while (!(CompareStrings((std.at*)((nint)previousKey + 520), (std.at*)previousKey) > 0) && !(CompareStrings((std.at*)previousKey, (std.at*)((nint)previousKey + 520)) > 0))
			{
				partitionFirst = (Protocol.ChequeSale*)((nint)partitionFirst - 520);
				previousKey = (Protocol.ChequeSale*)((nint)previousKey - 520);
				if (_First >= partitionFirst)
				{
					break;
				}
			}
		}
		if (partitionLast < _Last)
		{
			Protocol.ChequeSale* nextKey = (Protocol.ChequeSale*)((nint)partitionLast + 56);
			while (!(CompareStrings((std.at*)((nint)partitionFirst + 56), (std.at*)nextKey) > 0) && !(CompareStrings((std.at*)nextKey, (std.at*)((nint)partitionFirst + 56)) > 0))
			{
				partitionLast = (Protocol.ChequeSale*)((nint)partitionLast + 520);
				nextKey = (Protocol.ChequeSale*)((nint)nextKey + 520);
				if (partitionLast >= _Last)
				{
					break;
				}
			}
		}
		greaterFirst = partitionLast;
		lessLast = partitionFirst;
		while (true)
		{
			while (greaterFirst < _Last)
			{
				if (!(CompareStrings((std.at*)((nint)greaterFirst + 56), (std.at*)((nint)partitionFirst + 56)) > 0))
				{
					if (CompareStrings((std.at*)((nint)partitionFirst + 56), (std.at*)((nint)greaterFirst + 56)) > 0)
					{
						break;
					}
					if (partitionLast != greaterFirst)
					{
						SwapChequeSales(partitionLast, greaterFirst);
						partitionLast = (Protocol.ChequeSale*)((nint)partitionLast + 520);
					}
					else
					{
						partitionLast = (Protocol.ChequeSale*)((nint)partitionLast + 520);
					}
				}
				greaterFirst = (Protocol.ChequeSale*)((nint)greaterFirst + 520);
			}
			if (_First < lessLast)
			{
				lessCheck = (Protocol.ChequeSale*)((nint)lessLast - 520);
				do
				{
					if (!(CompareStrings((std.at*)((nint)partitionFirst + 56), (std.at*)((nint)lessCheck + 56)) > 0))
					{
						if (CompareStrings((std.at*)((nint)lessCheck + 56), (std.at*)((nint)partitionFirst + 56)) > 0)
						{
							break;
						}
						partitionFirst = (Protocol.ChequeSale*)((nint)partitionFirst - 520);
						if (partitionFirst != lessCheck)
						{
							SwapChequeSales(partitionFirst, lessCheck);
						}
					}
					lessLast = (Protocol.ChequeSale*)((nint)lessLast - 520);
					lessCheck = (Protocol.ChequeSale*)((nint)lessCheck - 520);
				} while (_First < lessLast);
			}
			// The loop can exit only here, once both scans have reached the ends of the range.
			if (lessLast == _First)
			{
				if (greaterFirst == _Last)
				{
					break;
				}
				if (partitionLast != greaterFirst)
				{
					SwapChequeSales(partitionFirst, partitionLast);
				}
				partitionLast = (Protocol.ChequeSale*)((nint)partitionLast + 520);
				SwapChequeSales(partitionFirst, greaterFirst);
				partitionFirst = (Protocol.ChequeSale*)((nint)partitionFirst + 520);
				greaterFirst = (Protocol.ChequeSale*)((nint)greaterFirst + 520);
			}
			else if (greaterFirst == _Last)
			{
				lessLast = (Protocol.ChequeSale*)((nint)lessLast - 520);
				partitionFirst = (Protocol.ChequeSale*)((nint)partitionFirst - 520);
				if (lessLast != partitionFirst)
				{
					SwapChequeSales(lessLast, partitionFirst);
				}
				partitionLast = (Protocol.ChequeSale*)((nint)partitionLast - 520);
				SwapChequeSales(partitionFirst, partitionLast);
			}
			else
			{
				lessLast = (Protocol.ChequeSale*)((nint)lessLast - 520);
				SwapChequeSales(greaterFirst, lessLast);
				greaterFirst = (Protocol.ChequeSale*)((nint)greaterFirst + 520);
			}
		}
		*((int*)result) = *((int *) &partitionFirst);
		*((int*)((nint)result + 4)) = *((int *) &partitionLast);
		// For a range where every key is equal, the result spans the whole input, and there are no
		// smaller or larger parts.
		return result;
	}
}
