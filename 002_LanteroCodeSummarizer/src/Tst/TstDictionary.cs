using System;
using System.Collections;

namespace Lantero.CodeSummarizer.Tst
{
	/// <summary>
	/// A ternary search tree of non-empty string keys. Keys are stored and looked up with their
	/// case; the NoCase searches compare characters by their invariant lowercase form and return
	/// DictionaryEntry items (key and value) in ordinal key order.
	/// </summary>
	[Serializable]
	public class TstDictionary
	{
		private TstDictionaryEntry root;

		/// <summary>
		/// Adds a key; an empty key or one already present throws ArgumentException.
		/// </summary>
		public void Add(string key, object value)
		{
			TstDictionaryEntry node = GetNode(key, true);
			if (node == null || node.Key != null)
				throw new ArgumentException("The key is empty or already present.", "key");
			node.Value = value;
			// Set last: a search on another thread sees the key only once its value is there.
			node.Key = key;
		}

		public bool ContainsKey(string key)
		{
			TstDictionaryEntry node = GetNode(key, false);
			return node != null && node.Key != null;
		}

		/// <summary>
		/// Keys equal to word, ignoring case.
		/// </summary>
		public ICollection PartialMatchNoCase(string word)
		{
			ArrayList result = new ArrayList();
			if (word.Length > 0)
				MatchNoCase(root, word, 0, result);
			return result;
		}

		/// <summary>
		/// Keys that differ from word, ignoring case, in 1 to distance character positions; each
		/// character one of them has beyond the other's end counts as a differing one.
		/// </summary>
		public ICollection NearNeighborsNoCase(string word, int distance)
		{
			ArrayList result = new ArrayList();
			NearNoCase(root, word, 0, 0, distance, result);
			return result;
		}

		/// <summary>
		/// Keys that contain word, ignoring case, and are longer than it.
		/// </summary>
		public ICollection RealPartialMatchNoCase(string word)
		{
			ArrayList result = new ArrayList();
			ContainsNoCase(root, word.ToLowerInvariant(), result);
			return result;
		}

		/// <summary>
		/// Walks down to the node of key's last character, or null; with bCreate the missing
		/// nodes are made on the way.
		/// </summary>
		private TstDictionaryEntry GetNode(string key, bool bCreate)
		{
			if (key.Length == 0)
				return null;
			ref TstDictionaryEntry node = ref root;
			int i = 0;
			while (true)
			{
				if (node == null)
				{
					if (!bCreate)
						return null;
					node = new TstDictionaryEntry(key[i]);
				}
				if (key[i] < node.SplitChar)
					node = ref node.LowChild;
				else if (key[i] > node.SplitChar)
					node = ref node.HighChild;
				else if (++i < key.Length)
					node = ref node.EqChild;
				else
					return node;
			}
		}

		private static bool SameNoCase(char a, char b)
		{
			return char.ToLowerInvariant(a) == char.ToLowerInvariant(b);
		}

		// The lowest and highest of a character's case forms bound the branches worth visiting.
		private static char LowNoCase(char c)
		{
			return (char)Math.Min(c, Math.Min(char.ToLowerInvariant(c), char.ToUpperInvariant(c)));
		}

		private static char HighNoCase(char c)
		{
			return (char)Math.Max(c, Math.Max(char.ToLowerInvariant(c), char.ToUpperInvariant(c)));
		}

		private void MatchNoCase(TstDictionaryEntry node, string word, int i, ArrayList result)
		{
			if (node == null)
				return;
			if (LowNoCase(word[i]) < node.SplitChar)
				MatchNoCase(node.LowChild, word, i, result);
			if (SameNoCase(word[i], node.SplitChar))
			{
				if (i + 1 < word.Length)
					MatchNoCase(node.EqChild, word, i + 1, result);
				else if (node.Key != null)
					result.Add(new DictionaryEntry(node.Key, node.Value));
			}
			if (HighNoCase(word[i]) > node.SplitChar)
				MatchNoCase(node.HighChild, word, i, result);
		}

		/// <summary>
		/// diff counts the differing positions before position i, where node stands.
		/// </summary>
		private void NearNoCase(TstDictionaryEntry node, string word, int i, int diff, int distance, ArrayList result)
		{
			if (node == null || diff > distance)
				return;
			bool bInWord = i < word.Length;
			if (diff < distance || (bInWord && LowNoCase(word[i]) < node.SplitChar))
				NearNoCase(node.LowChild, word, i, diff, distance, result);
			int eqDiff = (bInWord && SameNoCase(word[i], node.SplitChar)) ? diff : diff + 1;
			// A key ending here also differs in every position of the word it does not reach.
			int keyDiff = eqDiff + Math.Max(0, word.Length - i - 1);
			if (node.Key != null && keyDiff > 0 && keyDiff <= distance)
				result.Add(new DictionaryEntry(node.Key, node.Value));
			NearNoCase(node.EqChild, word, i + 1, eqDiff, distance, result);
			if (diff < distance || (bInWord && HighNoCase(word[i]) > node.SplitChar))
				NearNoCase(node.HighChild, word, i, diff, distance, result);
		}

		private void ContainsNoCase(TstDictionaryEntry node, string lowWord, ArrayList result)
		{
			if (node == null)
				return;
			ContainsNoCase(node.LowChild, lowWord, result);
			// Containing the word with its length would be equal to it, so a longer key is needed.
			if (node.Key != null && node.Key.Length > lowWord.Length
				&& node.Key.ToLowerInvariant().IndexOf(lowWord, StringComparison.Ordinal) >= 0)
				result.Add(new DictionaryEntry(node.Key, node.Value));
			ContainsNoCase(node.EqChild, lowWord, result);
			ContainsNoCase(node.HighChild, lowWord, result);
		}
	}
}
