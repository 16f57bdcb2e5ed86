/*
 * Exercises Module1's container routines on hand-built native memory laid out as 32-bit MSVC
 * objects. Vectors are a 12-byte header of first, last and end pointers. Wide strings are 24 bytes
 * with an 8-character inline buffer, the size at 16 and the capacity at 20. Trees hang from a
 * self-linked head node. The N helpers build and read these layouts, and each test checks sizes,
 * capacities, element bytes, and whether pointers were copied, moved or zeroed.
 */
using System;
using System.Runtime.InteropServices;
using Protocol;
using Xunit;

namespace Brarovo.NativeInterop.Tests
{
	// Native memory from the module's own @new, and MSVC wide strings (std.at) made and read in it.
	internal static unsafe class N
	{
		internal const string L = "a wide string well past the inline buffer";
		internal static byte* New(int n) { byte* p = (byte*)Module1.@new((uint)n); for (int i = 0; i < n; i++) p[i] = 0; return p; }
		internal static std.at* Str(byte* p, string s)
		{
			// Strings of up to 7 characters stay inline, and longer ones get capacity length|7.
			// For example, L has 41 characters, so it gets capacity 47 and a 48-character heap
			// block that also holds the terminator.
			int cap = s.Length > 7 ? s.Length | 7 : 7;
			char* c = cap > 7 ? (char*)Module1.@new((uint)(cap + 1) * 2) : (char*)p;
			// A heap string keeps its buffer pointer in the first word, the same place where an
			// inline string keeps its characters.
			if (cap > 7) *(char**)p = c;
			for (int i = 0; i <= s.Length; i++) c[i] = i < s.Length ? s[i] : '\0';
			*(int*)(p + 16) = s.Length;
			*(int*)(p + 20) = cap;
			return (std.at*)p;
		}
		internal static string Get(byte* p)
		{
			int n = *(int*)(p + 16);
			char* c = *(int*)(p + 20) > 7 ? *(char**)p : (char*)p;
			Assert.Equal('\0', c[n]);
			return new string(c, 0, n);
		}
		internal static int W(byte* p, int off) => *(int*)(p + off);
		/// <summary>
		/// Builds an empty vector with room for cap elements of sz bytes: last equals first, and
		/// end lies cap elements further on.
		/// </summary>
		internal static byte* Vec(int cap, int sz) { byte* v = New(12), s = New(cap * sz); *(byte**)v = s; *(byte**)(v + 4) = s; *(byte**)(v + 8) = s + cap * sz; return v; }
		internal static int Size(byte* v, int sz) => (W(v, 4) - W(v, 0)) / sz;
		internal static int Cap(byte* v, int sz) => (W(v, 8) - W(v, 0)) / sz;
		internal static byte* At(byte* v, int i, int sz) => (byte*)W(v, 0) + i * sz;
	}

	public unsafe class ContainerTests
	{
		[Fact]
		public void StringVectorGrowsByHalfAndMoves()
		{
			byte* v = N.Vec(4, 24);
			string[] t = new string[5];
			for (int i = 0; i < 5; i++)
			{
				t[i] = i % 2 == 0 ? N.L + i : "s" + i;
				byte* src = (byte*)N.Str(N.New(24), t[i]);
				int e = (int)Module1.EmplaceBack((std.fb*)v, (std.at*)src);
				// The source string still reads the same afterwards, so EmplaceBack copied it
				// rather than moving out of it.
				Assert.Equal(t[i], N.Get(src));
				Assert.Equal((int)N.At(v, i, 24), e);
				Assert.Equal(i + 1, N.Size(v, 24));
				// The fifth element overflows capacity 4, which grows by half to 6.
				Assert.Equal(i < 4 ? 4 : 6, N.Cap(v, 24));
				// Earlier elements, including heap strings, must survive the reallocation.
				for (int j = 0; j <= i; j++) Assert.Equal(t[j], N.Get(N.At(v, j, 24)));
			}
			byte* m = N.New(12), o = N.Vec(1, 24);
			Module1.MoveConstructStrings((std.fb*)m, (std.fb*)v);
			Assert.Equal(0, N.W(v, 0) | N.W(v, 4) | N.W(v, 8));
			Module1.EmplaceBack((std.fb*)o, N.Str(N.New(24), N.L));
			// o already holds one heap string; after the move assignment it owns m's six-slot
			// storage, and m is zeroed.
			Module1.MoveAssignStrings((std.fb*)o, (std.fb*)m);
			Assert.Equal(0, N.W(m, 0) | N.W(m, 4) | N.W(m, 8));
			Assert.Equal(6, N.Cap(o, 24));
			for (int j = 0; j < 5; j++) Assert.Equal(t[j], N.Get(N.At(o, j, 24)));
		}

		[Fact]
		public void PluResultsAndVideoInfosGrowByHalf()
		{
			byte* p = N.Vec(4, 48), d = N.Vec(4, 48), r = N.New(48);
			for (int i = 0; i < 5; i++)
			{
				for (int k = 0; k < 48; k++) r[k] = (byte)(i * 48 + k);
				int a = (int)Module1.AppendPluItemResult((CppResultVector*)p, (SendPluItemResult*)r);
				int b = (int)Module1.AppendVideoDeviceInfo((CppVideoInfoVector*)d, (VideoDeviceInfoNet*)r);
				Assert.Equal((int)N.At(p, i, 48), a);
				Assert.Equal((int)N.At(d, i, 48), b);
				Assert.Equal(i + 1, N.Size(p, 48));
				Assert.Equal(i + 1, N.Size(d, 48));
				Assert.Equal(i < 4 ? 4 : 6, N.Cap(p, 48));
				Assert.Equal(i < 4 ? 4 : 6, N.Cap(d, 48));
			}
			// Byte k of record i was set to i*48+k, so the 240 bytes of the five records read 0 to
			// 239 in order. This shows that both the append and the move on growth kept every
			// byte.
			for (int k = 0; k < 240; k++)
			{
				Assert.Equal((byte)k, N.At(p, 0, 1)[k]);
				Assert.Equal((byte)k, N.At(d, 0, 1)[k]);
			}
			byte* g = N.Vec(10, 48);
			// Capacity 10 grows by half to 15 when 11 are needed. When 20 are needed, 15 is too
			// few, so 20 is used.
			Assert.Equal(15u, Module1.GetGrowthCapacity((CppResultVector*)g, 11));
			Assert.Equal(20u, Module1.GetGrowthCapacity((CppResultVector*)g, 20));
			*(int*)(g + 8) = unchecked(N.W(g, 0) + 48 * 60000000);
			// End was set 60000000 records past first, a byte count that overflows int, hence
			// unchecked. Growth by half would give 90000000, which exceeds 89478485 (4294967295 /
			// 48 rounded down), so the result is clamped to that.
			Assert.Equal(89478485u, Module1.GetGrowthCapacity((CppResultVector*)g, 1));
			Assert.True(Module1.AllocPluItemResults(null, 0) == null);
			// One record more than that limit is refused with this message.
			Assert.Equal("vector too long", Assert.Throws<Exception>(() => { Module1.AllocPluItemResults(null, 89478486); }).Message);
			Module1.ClearVectorStorage((CppResultVector*)p);
			Assert.Equal(0, N.W(p, 0) | N.W(p, 4) | N.W(p, 8));
		}

		private static void Bytes(byte* v, int cap, params int[] x)
		{
			Assert.Equal(x.Length, N.Size(v, 1));
			Assert.Equal(cap, N.Cap(v, 1));
			for (int i = 0; i < x.Length; i++) Assert.Equal(x[i], N.At(v, 0, 1)[i]);
		}

		[Fact]
		public void ByteVectorCopiesAndResizes()
		{
			// The vector is then made full by setting last to end, so all five bytes count as its
			// contents.
			byte* a = N.Vec(5, 1), b = N.New(12);
			for (int k = 0; k < 5; k++) N.At(a, 0, 1)[k] = (byte)(k + 1);
			*(int*)(a + 4) = N.W(a, 8);
			Module1.ConstructVector((std.ey*)b, (std.ey*)a);
			Assert.NotEqual(N.W(a, 0), N.W(b, 0));
			Bytes(b, 5, 1, 2, 3, 4, 5);
			Module1.Resize((std.ey*)b, 3, null);
			Bytes(b, 5, 1, 2, 3);
			Module1.Resize((std.ey*)b, 5, null);
			// Shrinking keeps capacity 5, and growing back fills the new slots with zero rather
			// than bringing back 4 and 5.
			Bytes(b, 5, 1, 2, 3, 0, 0);
			Module1.Resize((std.ey*)b, 6, null);
			// Six bytes exceed capacity 5, which grows by half (5 + 2) to 7.
			Bytes(b, 7, 1, 2, 3, 0, 0, 0);
		}

		private static void Assign(int kind, byte* v, byte* s, uint n)
		{
			if (kind == 0) Module1.AssignVatData((std.sp*)v, (CashRegisterVatData*)s, n);
			else if (kind == 1) Module1.AssignTaxItems((std.su*)v, (FiscalRegisterTaxItem*)s, n);
			else if (kind == 2) Module1.AssignSupportedCommands((std.st*)v, (SupportedCommand*)s, n);
			else Module1.AssignSupportedCommandsFromArray((std.st*)v, (SupportedCommand*)s, n);
		}

		[Fact]
		public void RecordVectorsAssignInThreeBranchesWithDeepCopies()
		{
			// For each record kind this gives its size and the offsets of its two strings. It also
			// gives the element counts for three assignments into the same vector: 3, then 2, then
			// 3. These cover assigning into an empty vector, shrinking, and growing again within
			// the kept capacity.
			int[] sz = { 104, 72, 52, 52 }, o1 = { 8, 8, 4, 4 }, o2 = { 40, 40, 28, 28 }, n = { 3, 2, 3 };
			for (int k = 0; k < 4; k++)
			{
				byte* v = N.New(12);
				for (int step = 0; step < 3; step++)
				{
					byte* s = N.New(sz[k] * 3);
					for (int i = 0; i < n[step]; i++)
					{
						byte* r = s + sz[k] * i;
						*(int*)r = 7 + i;
						N.Str(r + o1[k], N.L + step + i);
						N.Str(r + o2[k], "t" + step + i);
					}
					Assign(k, v, s, (uint)n[step]);
					Assert.Equal(n[step], N.Size(v, sz[k]));
					// Capacity stays 3 through every step, so shrinking keeps the storage and the
					// later growth back to 3 reuses it.
					Assert.Equal(3, N.Cap(v, sz[k]));
					for (int i = 0; i < n[step]; i++)
					{
						byte* t = N.At(v, i, sz[k]);
						Assert.Equal(N.L + step + i, N.Get(t + o1[k]));
						// Different heap pointers show that the long strings were deep copied.
						Assert.NotEqual(N.W(s + sz[k] * i, o1[k]), N.W(t, o1[k]));
						Assert.Equal("t" + step + i, N.Get(t + o2[k]));
						if (step == 0) Assert.Equal(7 + i, *(int*)t);
					}
				}
			}
			// Capacity 1 grows by half to only 1, which is too few for two records, so the second
			// append grows to exactly 2.
			byte* pv = N.Vec(1, 56), rec = N.New(56);
			for (int i = 0; i < 2; i++)
			{
				for (int b = 0; b < 56; b++) rec[b] = (byte)(i + b);
				byte* added = (byte*)Module1.AppendPaymentTypeInfo((std.sv*)pv, (FiscalRegisterPaymentTypeInfo*)rec);
				Assert.True(N.At(pv, i, 56) == added);
			}
			Assert.Equal(2, N.Cap(pv, 56));
			for (int i = 0; i < 2; i++) for (int b = 0; b < 56; b++) Assert.Equal((byte)(i + b), N.At(pv, i, 56)[b]);
		}

		[Fact]
		public void ChequeSaleMoveAssignTakesEveryPart()
		{
			// so lists the offsets of the fifteen strings in the 520-byte ChequeSale; fields lists
			// offset and length pairs of plain bytes that must be copied.
			int[] so = { 8, 32, 56, 104, 176, 200, 228, 252, 276, 304, 328, 352, 380, 408, 476 };
			int[] fields = { 80, 21, 128, 48, 224, 1, 376, 4, 432, 5, 440, 12, 456, 4, 500, 1 };
			byte* d = N.New(520), s = N.New(520);
			// Source byte i is set to i, so any copied plain byte shows where it came from.
			for (int i = 0; i < 520; i++) s[i] = (byte)i;
			for (int k = 0; k < so.Length; k++)
			{
				N.Str(d + so[k], N.L);
				N.Str(s + so[k], k % 2 == 0 ? N.L + k : "m" + k);
			}
			// The vector header at 464 is zeroed before appending, because the loop above filled
			// it with pattern bytes.
			for (int i = 464; i < 476; i++) s[i] = 0;
			Module1.EmplaceBack((std.fb*)(s + 464), N.Str(N.New(24), "u"));
			Module1.EmplaceBack((std.fb*)(d + 464), N.Str(N.New(24), N.L));
			*(int*)(s + 504) = *(int*)(s + 508) = *(int*)(s + 512) = (int)N.New(8);
			*(int*)(d + 504) = *(int*)(d + 508) = *(int*)(d + 512) = (int)N.New(8);
			// In each record, the words at 504, 508 and 512 all hold one 8-byte block pointer. The
			// source's words are saved here to check that they move.
			int[] words = { N.W(s, 464), N.W(s, 468), N.W(s, 472), N.W(s, 504), N.W(s, 508), N.W(s, 512) };
			Module1.AssignChequeSale((ChequeSale*)d, (ChequeSale*)s);
			for (int k = 0; k < so.Length; k++)
			{
				Assert.Equal(k % 2 == 0 ? N.L + k : "m" + k, N.Get(d + so[k]));
				Assert.Equal("", N.Get(s + so[k]));
			}
			for (int f = 0; f < fields.Length; f += 2)
				for (int i = fields[f]; i < fields[f] + fields[f + 1]; i++) Assert.Equal((byte)i, d[i]);
			for (int w = 0; w < 6; w++)
			{
				// The offsets are 464, 468 and 472 for the vector, then 504, 508 and 512. Each
				// word must reach the destination and be zeroed in the source.
				int off = w < 3 ? 464 + 4 * w : 492 + 4 * w;
				Assert.Equal(words[w], N.W(d, off));
				Assert.Equal(0, N.W(s, off));
			}
			Assert.Equal("u", N.Get(N.At(d + 464, 0, 24)));
		}

		private static void Head(byte* h)
		{
			// A head node links left, parent and right to itself and has bytes 12 and 13 set to 1.
			Assert.True(N.W(h, 0) == (int)h && N.W(h, 4) == (int)h && N.W(h, 8) == (int)h && h[12] == 1 && h[13] == 1);
		}

		/// <summary>
		/// Makes a leaf whose left and right point at the head, with the given parent and, when a
		/// key is given, a string key at offset 16.
		/// </summary>
		private static byte* Node(int sz, byte* head, byte* parent, string key)
		{
			byte* n = N.New(sz);
			*(byte**)n = *(byte**)(n + 8) = head;
			*(byte**)(n + 4) = parent;
			if (key != null) N.Str(n + 16, key);
			return n;
		}

		private static int Find(byte* t, string key)
		{
			byte* r = N.New(4);
			Module1.Find((std.oj*)t, (std.oi*)r, N.Str(N.New(24), key));
			return N.W(r, 0);
		}

		[Fact]
		public void TreesBuildFindClearAndErase()
		{
			// A tree is 8 bytes: the head pointer, then the element count.
			byte* t = N.New(8), h = (byte*)Module1.CreateHeadNode((std.pl*)null);
			Head(h);
			// The tree is built by hand with m as the root between c and x. The head's left,
			// parent and right are set to c, m and x.
			byte* m = Node(52, h, h, "m"), c = Node(52, h, m, "c"), x = Node(52, h, m, "x" + N.L);
			*(byte**)t = h;
			*(int*)(t + 4) = 3;
			*(byte**)h = *(byte**)m = c;
			*(byte**)(h + 4) = m;
			*(byte**)(h + 8) = *(byte**)(m + 8) = x;
			Assert.True(Find(t, "c") == (int)c && Find(t, "m") == (int)m && Find(t, "x" + N.L) == (int)x);
			// A missing key returns the head. "x" is not found even though "x"+L is present, so
			// keys are compared in full.
			Assert.True(Find(t, "d") == (int)h && Find(t, "x") == (int)h);
			Module1.TidyTree((std.oj*)t);

			byte* f = N.New(8);
			Module1.ConstructTree((std.of*)f, null);
			byte* fh = *(byte**)f;
			Head(fh);
			byte* fn = Node(40, fh, fh, null);
			*(byte**)(fn + 24) = N.New(8);
			*(byte**)(fh + 4) = fn;
			Module1.TidyTree((std.od*)f);

			byte* q = N.New(8);
			Module1.InitNodeTree((std.abu*)q);
			byte* qh = *(byte**)q;
			Head(qh);
			byte* q1 = Node(32, qh, qh, null), q2 = Node(32, qh, q1, null);
			*(byte**)(qh + 4) = *(byte**)(qh + 8) = q1;
			*(byte**)qh = *(byte**)q1 = q2;
			*(int*)(q + 4) = 2;
			// Clearing leaves the head self-linked again and sets the count to 0.
			Module1.ClearNodeTree((std.abu*)q);
			Head(qh);
			Assert.Equal(0, N.W(q, 4));
			Module1.ReleaseNodeTree((std.abo*)q);

			byte* mh = (byte*)Module1.CreateHeadNode((std.po*)null);
			byte* m1 = Node(48, mh, mh, N.L), m2 = Node(48, mh, m1, "k");
			*(byte**)m1 = m2;
			// Erasing from m1 with its child m2 leaves the head still in its empty form.
			Module1.EraseMapTree(null, null, (std.pf*)m1);
			Head(mh);
			Head((byte*)Module1.CreateWideTreeHead(null));

			// The node's value at offset 20 is a real BSTR from Marshal.StringToBSTR, not a zero.
			byte* bh = N.New(24);
			bh[13] = 1;
			byte* bn = Node(24, bh, bh, null);
			*(IntPtr*)(bn + 20) = Marshal.StringToBSTR("bstr");
			Module1.EraseSubtree((std.yy*)null, (std.zg*)null, (std.yx*)bn);
		}

		[Fact]
		public void ProcessedLinesReportTheirKinds()
		{
			int[] kinds = { 6, 9, 5, 4, 1 };
			// Setting last to end afterwards makes all five 40-byte lines count.
			byte* v = N.Vec(5, 40);
			*(int*)(v + 4) = N.W(v, 8);
			Assert.Equal(5u, Module1.LineCount((std.ez*)v));
			for (int i = 0; i < 5; i++)
			{
				ProcessedLine* l = Module1.LineAt((std.ez*)v, (uint)i);
				Assert.True(N.At(v, i, 40) == (byte*)l);
				*(int*)((byte*)l + 24) = kinds[i];
				// The kind is the int at offset 24 of each line; of the kinds tried, only 1 is
				// reported as not special.
				Assert.Equal(kinds[i] == 6, Module1.HasKind6(l));
				Assert.Equal(kinds[i] == 9, Module1.HasKind9(l));
				Assert.Equal(kinds[i] != 1, Module1.HasSpecialKind(l));
			}
		}
	}
}
