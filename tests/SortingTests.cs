/*
 * Tests sort and search routines exposed through Module1 over raw wide-char buffers, 520-byte sale
 * records, and finder and iterator structs built by hand at fixed byte offsets. Every routine
 * works on half-open pointer ranges [first, end) and takes a default comparator value. Results are
 * checked against Array.Sort or a layout worked out by hand.
 */
using System;
using Protocol;
using Xunit;

namespace Brarovo.NativeInterop.Tests
{
	public unsafe class SortingTests
	{
		/// <summary>
		/// Writes 2 bytes per char into a buffer with two bytes to spare; no terminator is written
		/// here, so callers read only the first s.Length chars.
		/// </summary>
		private static char* Chars(string s)
		{
			char* p = (char*)N.New(2 * s.Length + 2);
			for (int i = 0; i < s.Length; i++) p[i] = s[i];
			return p;
		}

		private static string Sorted(string s)
		{
			char[] c = s.ToCharArray();
			Array.Sort(c);
			return new string(c);
		}

		[Fact]
		public void WideCharRangesSortPartitionAndSearch()
		{
			const string s = "the quick brown fox jumps over the lazy dog";
			char* a = Chars(s);
			// InsertionSort returns the end of the range it sorted.
			Assert.True(a + s.Length == Module1.InsertionSort(a, a + s.Length, default));
			Assert.Equal(Sorted(s), new string(a, 0, s.Length));

			const string p = "3141592653589793238462643383279502884197169399375105820974944";
			char* b = Chars(p);
			byte* r = N.New(8);
			// The result pair holds lo at offset 0 and hi at offset 4: elements before lo are
			// below the pivot, those in [lo, hi) equal it, and the rest are above it.
			Module1.PartitionByMedianGuess((std.ic*)r, b, b + p.Length, default);
			char* lo = *(char**)r, hi = *(char**)(r + 4);
			char pivot = *lo;
			Assert.True(b <= lo && lo < hi && hi <= b + p.Length);
			for (char* q = b; q < b + p.Length; q++) Assert.True(q < lo ? *q < pivot : q < hi ? *q == pivot : *q > pivot);
			Assert.Equal(Sorted(p), Sorted(new string(b, 0, p.Length)));

			char* g = Chars("edcba");
			// For "edcba" with first, middle and last at 0, 2 and 4, only those three are
			// reordered, giving "adcbe". For 50 values falling from 100, the guess also touches
			// other positions: index 0 ends up holding 88, the value that started at 12, and
			// indices 6 and 43 swap 94 and 57.
			Module1.GuessMedian(g, g + 2, g + 4, default);
			Assert.Equal("adcbe", new string(g, 0, 5));
			char* n = Chars(new string('\0', 50));
			for (int i = 0; i < 50; i++) n[i] = (char)(100 - i);
			Module1.GuessMedian(n, n + 25, n + 49, default);
			Assert.Equal(new[] { 88, 57, 75, 94 }, new[] { (int)n[0], n[6], n[25], n[43] });

			char* h = Chars("ecdab?");
			char top = 'f';
			// Pushes 'f' into the max-heap hole at index 5 with top 0: it passes 'd' at 2 and 'e'
			// at 0, which move down, giving "fceabd".
			Module1.PushHeapByIndex(h, 5, 0, &top, default);
			Assert.Equal("fceabd", new string(h, 0, 6));
			char last = h[5];
			// Sifts the hole at the root down over length 5 and reinserts the old last value 'd',
			// restoring "ecdab".
			Module1.PopHeapHole(h, 0, 5, &last, default);
			Assert.Equal("ecdab", new string(h, 0, 5));

			char* o = Chars("acegi");
			char e = 'e', f = 'f', z = 'z';
			// LowerBound returns the first element not less than the key: 'e' is found at index 2,
			// and 'f' would go at 3. BinarySearch reports only whether the key is present.
			Assert.True(o + 2 == Module1.LowerBound(o, o + 5, &e, default) && o + 3 == Module1.LowerBound(o, o + 5, &f, default));
			Assert.True(Module1.BinarySearch(o, o + 5, &e, default));
			Assert.False(Module1.BinarySearch(o, o + 5, &f, default) || Module1.BinarySearch(o, o + 5, &z, default));
			char* c = Chars("     ");
			Assert.True(c + 5 == Module1.Copy(o, o + 5, c));
			Assert.Equal("acegi", new string(c, 0, 5));
			// CompareBytes returns 0 for equal ranges, -1 when the first sorts before the second
			// and 1 when after; "acegi" against "acegj" gives -1.
			Assert.Equal(0, Module1.CompareBytes(o, o + 5, c));
			c[4] = 'j';
			Assert.Equal(-1, Module1.CompareBytes(o, o + 5, c));
			Assert.Equal(1, Module1.CompareBytes(c, c + 5, o));
		}

		private static void Sale(byte* r, char key, int id)
		{
			// Each 520-byte record gets a key string at offset 56, an id string at 8 and an int at
			// 96 equal to key*100+id, so Keys can detect a record whose fields were split up.
			N.Str(r + 56, key + N.L);
			N.Str(r + 8, "id" + key + id);
			*(int*)(r + 96) = key * 100 + id;
		}

		private static byte* Sales(string keys)
		{
			byte* a = N.New(520 * (keys.Length + 1));
			for (int i = 0; i < keys.Length; i++) Sale(a + 520 * i, keys[i], i);
			return a;
		}

		// The first character of each key, checking that every record kept its own other fields.
		private static string Keys(byte* a, int n)
		{
			char[] k = new char[n];
			for (int i = 0; i < n; i++)
			{
				byte* r = a + 520 * i;
				string key = N.Get(r + 56);
				int id = N.W(r, 96);
				Assert.Equal(key[0] + N.L, key);
				Assert.Equal(key[0], (char)(id / 100));
				Assert.Equal("id" + key[0] + id % 100, N.Get(r + 8));
				k[i] = key[0];
			}
			return new string(k);
		}

		[Fact]
		public void ChequeSalesPartitionAndHeapByKey()
		{
			const string keys = "dbfadgcd";
			for (int p = 0; p < 2; p++)
			{
				byte* a = Sales(keys), r = N.New(8);
				ChequeSale* first = (ChequeSale*)a, end = (ChequeSale*)(a + 520 * keys.Length);
				// Both comparator types run over the same keys, and each must give a three-way
				// partition that moves whole records.
				if (p == 0) Module1.PartitionChequeSales((std.aat*)r, first, end, default(o.__l43.xt));
				else Module1.PartitionChequeSales((std.aat*)r, first, end, default(l.__l2.xu));
				// Returned addresses are turned back into record indices by subtracting the base
				// and dividing by 520.
				int lo = (N.W(r, 0) - (int)a) / 520, hi = (N.W(r, 4) - (int)a) / 520;
				string got = Keys(a, keys.Length);
				Assert.True(lo < hi);
				for (int i = 0; i < keys.Length; i++) Assert.True(i < lo ? got[i] < got[lo] : i < hi ? got[i] == got[lo] : got[i] > got[lo]);
				Assert.Equal(Sorted(keys), Sorted(got));
			}
			byte* h = Sales("fceab"), v = N.New(520);
			Sale(v, 'd', 9);
			// Sifting 'd' in at the root of "fceab" over length 5 gives "ecdab", and pushing 'f'
			// at index 5 gives "fceabd", matching the wide-char heap results.
			Module1.AdjustChequeSaleHeap((ChequeSale*)h, 0, 5, (ChequeSale*)v, default(o.__l43.xt));
			Assert.Equal("ecdab", Keys(h, 5));
			Sale(v, 'f', 8);
			Module1.PushChequeSaleHeap((ChequeSale*)h, 5, 0, (ChequeSale*)v, default(l.__l2.xu));
			Assert.Equal("fceabd", Keys(h, 6));
		}

		[Fact]
		public void SplitFinderAndIterators()
		{
			// The finder buffer holds the separator-set pointer at offset 0 and a compress flag at
			// 4; ends holds the start and end of the searched text.
			char* text = Chars("ab,;;cd"), sep = Chars(",;");
			byte* f = N.New(8), r = N.New(8), ends = N.New(8);
			*(char**)f = sep;
			*(char**)ends = text;
			*(char**)(ends + 4) = text + 7;
			for (int compress = 1; compress >= 0; compress--)
			{
				*(int*)(f + 4) = compress;
				Module1.InvokeFinder((boost.hh*)r, (boost.detail.function.function_buffer*)f, *(std.du*)ends, *(std.du*)(ends + 4));
				// In "ab,;;cd" the first separator starts at index 2; with compress 1 the match
				// spans ",;;" up to index 5, with compress 0 only "," up to index 3.
				Assert.True(N.W(r, 0) == (int)(text + 2) && N.W(r, 4) == (int)(text + 3 + 2 * compress));
			}
			*(char**)(ends + 4) = text + 2;
			// With the range cut to "ab" no separator is found, and the result is an empty match
			// at the range end.
			Module1.InvokeFinder((boost.hh*)r, (boost.detail.function.function_buffer*)f, *(std.du*)ends, *(std.du*)(ends + 4));
			Assert.True(N.W(r, 0) == (int)(text + 2) && N.W(r, 4) == (int)(text + 2));

			byte* i1 = N.New(52), i2 = N.New(52);
			char* same = Chars(",;;");
			// Two zeroed 52-byte iterators compare equal; setting the byte at 48 in just one makes
			// them unequal, and IteratorNotEqual must be the exact negation.
			Assert.True(Module1.IteratorEqual((boost.algorithm.gw*)i1, (boost.algorithm.gw*)i2));
			*(int*)i1 = *(int*)i2 = 1;
			i2[48] = 1;
			Assert.False(Module1.IteratorEqual((boost.algorithm.gw*)i1, (boost.algorithm.gw*)i2));
			Assert.True(Module1.IteratorNotEqual((boost.iterators.ia*)i1, (boost.iterators.ia*)i2));
			// Equality then depends on the matched text, not its address: i1 matches ",;;" inside
			// text and i2 matches ",;;" in a separate buffer, both over the same remaining range,
			// and they must compare equal.
			i2[48] = 0;
			*(char**)(i1 + 32) = text + 2;
			*(char**)(i1 + 36) = text + 5;
			*(char**)(i2 + 32) = same;
			*(char**)(i2 + 36) = same + 3;
			*(int*)(i1 + 40) = *(int*)(i2 + 40) = (int)(text + 5);
			*(int*)(i1 + 44) = *(int*)(i2 + 44) = (int)(text + 7);
			Assert.True(Module1.IteratorEqual((boost.algorithm.gw*)i1, (boost.algorithm.gw*)i2));
			Assert.False(Module1.IteratorNotEqual((boost.iterators.ia*)i1, (boost.iterators.ia*)i2));
		}

		[Fact]
		public void Base64CharsAndRounding()
		{
			const string chars = "AZaz09+/=@";
			int[] want = { 0, 25, 26, 51, 52, 61, 62, 63, -1, -1 };
			// Standard base64 alphabet: A–Z give 0–25, a–z 26–51, 0–9 52–61, '+' 62 and '/' 63;
			// '=' and '@' give -1.
			for (int i = 0; i < chars.Length; i++) Assert.Equal(want[i], Module1.DecodeBase64Char(chars[i]));
			// Halves round away from zero: 1.25 becomes 1.3 and -1.25 becomes -1.3.
			Assert.Equal(1.3, Module1.RoundToDigits(1.25, 1));
			Assert.Equal(-1.3, Module1.RoundToDigits(-1.25, 1));
		}
	}
}
