/*
 * Splits each line of a text file into words, using the punctuation and whitespace characters in
 * sepTable as separators. IndexFile adds each distinct word to a TstDictionary. FindInFile returns
 * one FindResultItem for each line that contains a given word. Both methods share GetNextToken,
 * which walks a line from a position the caller keeps between calls. Both also catch any exception
 * from opening or reading the file, so a missing file gives no additions or an empty list.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using Lantero.CodeSummarizer;
using Lantero.CodeSummarizer.Tst;
using Lantero.CodeSummarizer.FormItems;

namespace Lantero.CodeSummarizer.CodeIndexer
{
    [Serializable]
    class TagPosition {
        public int line, col1, col2;
    }

    class Indexer
    {
        char[] sepChars = {' ', '\t', '\r', '\n', '+', '-', '=', '(', ')', '<', '>',
                              '\\', '/', '\'', '"', '*', '&', ':', '?', '{', '}', '[', 
                              ']','^','%','!','|','#','.',';',','};

        /// <summary>
        /// Set of separator characters; only the keys matter and every value is 0.
        /// </summary>
        Hashtable sepTable;

        /// <summary>
        /// Fills sepTable one character at a time; Hashtable.Add throws on a duplicate key, so
        /// listing a character twice makes construction fail.
        /// </summary>
        public Indexer()
        {
            this.sepTable = new Hashtable();

            this.sepTable.Add(' ', 0);                                          
            this.sepTable.Add('\t',0);
            this.sepTable.Add('\r',0);
            this.sepTable.Add('\n',0);
            this.sepTable.Add('+', 0);
            this.sepTable.Add('-', 0);
            this.sepTable.Add('=', 0);
            this.sepTable.Add('(', 0);
            this.sepTable.Add(')', 0);
            this.sepTable.Add('<', 0);
            this.sepTable.Add('>', 0);
            this.sepTable.Add('\\',0);
            this.sepTable.Add('/', 0);
            this.sepTable.Add('\'',0);
            this.sepTable.Add('\"',0);
            this.sepTable.Add('*', 0);
            this.sepTable.Add('&', 0);
            this.sepTable.Add(':', 0);
            this.sepTable.Add('?', 0);
            this.sepTable.Add('{', 0);
            this.sepTable.Add('}', 0);
            this.sepTable.Add('[', 0);
            this.sepTable.Add(']', 0);
            this.sepTable.Add('^', 0);
            this.sepTable.Add('%', 0);
            this.sepTable.Add('!', 0);
            this.sepTable.Add('|', 0);
            this.sepTable.Add('#', 0);
            this.sepTable.Add('.', 0);
            this.sepTable.Add(';', 0);
            this.sepTable.Add(',', 0);
        }

        /// <summary>
        /// Reads the file line by line, so line breaks never reach the tokenizer, and adds every
        /// distinct word as a key with a null value.
        /// </summary>
        public void IndexFile(string filepath, TstDictionary tagtree)
        {
            try
            {
                using(System.IO.StreamReader reader = new StreamReader(filepath))
                {
                    string process;
                    while((process = reader.ReadLine()) != null)
                    {
                        int curPos = 0;
                        int col1 = -1;
                        int col2 = -1;
                        string word = this.GetNextToken(process, ref curPos, out col1, out col2);
                        // An empty word means the line is used up, because GetNextToken only
                        // returns a non-empty word while characters remain.
                        while(word.Length > 0)
                        {
                            // The ContainsKey check keeps a word seen many times from being added
                            // more than once.
                            if(tagtree.ContainsKey(word) == false)
                                tagtree.Add(word, null);
                            word = this.GetNextToken(process, ref curPos, out col1, out col2);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                string message = e.Message;
            }
        }

        /// <summary>
        /// Line numbers are 1-based. Matching is exact and case-sensitive.
        /// </summary>
        public ArrayList FindInFile(string filepath, string word)
        {
            ArrayList foundWords = new ArrayList();
            try
            {
                using(System.IO.StreamReader reader = new StreamReader(filepath))
                {
                    string process;
                    int lineNum = 0;
                    while((process = reader.ReadLine()) != null)
                    {
                        lineNum ++;
                        int curPos = 0;
                        int col1 = -1;
                        int col2 = -1;
                        string foundWord = this.GetNextToken(process, ref curPos, out col1, out col2);
                        while(foundWord.Length > 0)
                        {
                            if(foundWord == word)
                            {
                                FindResultItem newItem = new FindResultItem();
                                newItem.Word = word;
                                newItem.FilePath = filepath;
                                newItem.LineNum = lineNum;
                                newItem.LineText = process;
                                foundWords.Add(newItem);
                                // Stops scanning the line after the first match, so "x = x + 1;"
                                // searched for "x" yields a single item.
                                break;
                            }
                            foundWord = this.GetNextToken(process, ref curPos, out col1, out col2);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                string message = e.Message;
            }
            return foundWords;
        }

        /// <summary>
        /// Returns the next word from pos, with col1 and col2 as its 1-based first and last
        /// columns. Example: "  foo(bar)" from pos 0 skips two spaces and returns "foo" with
        /// col1=3, col2=5, leaving pos=5 on '('. The next call skips '(' and returns "bar" with
        /// col1=7, col2=9. A third call skips ')', reaches the end and returns "".
        /// </summary>
        string GetNextToken(string buf, ref int pos, out int col1, out int col2)
        {
            string result = "";
            col1 = -1;
            col2 = -1;

            // A null or empty buffer, or a position past the end, gives "" with both columns at
            // -1.
            if(buf == null || buf.Length == 0 || pos >= buf.Length)
                return result;
            // A negative position is clamped to the start of the line.
            if(pos < 0)
            {
                pos = 0;
            }

            while(pos < buf.Length)
            {
                if(this.sepTable.ContainsKey(buf[pos]) == false)
                {
                    result += buf[pos];
                    if(col1 == -1)
                        col1 = pos+1;
                    col2 = pos+1;
                    pos++;
                }
                else
                {
                    // Leading separators are skipped. A separator after a word stops the loop
                    // without being consumed, and the next call skips it.
                    if(col1 == -1)
                        pos++;
                    else
                        break;
                }
            }

            return result;
        }
    }
}
