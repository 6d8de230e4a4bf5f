/*
 * Reads a byte buffer as UTF-8 lines and parses CSV rows from it, with quoted fields that may span
 * lines, doubled quotes inside quotes and literal \n escapes turned into newlines. mOffset only
 * moves forward and is shared by ReadLine and ReadCSV, so each ReadCSV call returns the next row.
 * Rows are returned in one static list that every reader reuses and clears, so a caller must copy
 * a row before the next ReadCSV on any instance.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Melbevia.Localization
{
    public class LocalizationFileReader
    {
        private byte[] mBuffer;
        /// <summary>
        /// Next unread byte in mBuffer.
        /// </summary>
        private int mOffset;

        public LocalizationFileReader(byte[] bytes)
        {
            mBuffer = bytes;
        }
        
        public LocalizationFileReader(TextAsset asset)
        {
            mBuffer = asset.bytes;
        }

        /// <summary>
        /// Shared by all instances and cleared at the start of each ReadCSV.
        /// </summary>
        static List<string> mTemp = new List<string>();

        static string ReadLine(byte[] buffer, int start, int count)
        {
            return Encoding.UTF8.GetString(buffer, start, count);
        }

        public string ReadLine(bool skipEmptyLines = true)
        {
            int max = mBuffer.Length;

            if (skipEmptyLines)
            {
                // Skips every byte below 32, which covers CR and LF but also tabs, so a line's
                // leading tabs are dropped as well.
                while (mOffset < max && mBuffer[mOffset] < 32) { mOffset++; }
            }

            int end = mOffset;

            if (end < max)
            {
                // end stops one past the line break byte; at the buffer's end it is pushed one
                // past max so that end - mOffset - 1 still equals the line length. For "ab" this
                // gives end 3 and length 2; for "ab\ncd" end 3, length 2, and the next read starts
                // at "cd".
                for (; ; )
                {
                    if (end < max)
                    {
                        int letter = mBuffer[end++];

                        // With CRLF only the CR ends the line; the LF is left for the next call to
                        // skip.
                        if (letter == '\n' || letter == '\r') break;
                    }
                    else
                    {
                        ++end;
                        break;
                    }
                }

                string line = ReadLine(mBuffer, mOffset, end - mOffset - 1);
                mOffset = end;
                return line;
            }

            // Null signals that no bytes remain.
            mOffset = max;
            return null;
        }

        /// <summary>
        /// Returns null when the buffer is null or exhausted, or when a quoted field runs past the
        /// end of the buffer.
        /// </summary>
        public List<string> ReadCSV()
        {
            mTemp.Clear();

            string line = string.Empty;
            bool isMultiline = false;
            int start = 0;

            while (mBuffer != null && mOffset < mBuffer.Length)
            {
                if (isMultiline)
                {
                    // Skips the LF of a CRLF pair, which ReadLine(false) would otherwise return as
                    // an empty line.
                    if (mOffset > 0 && mOffset < mBuffer.Length && mBuffer[mOffset] == '\n' && mBuffer[mOffset - 1] == '\r') ++mOffset;
                    // Empty lines are kept here because they belong to the quoted field's text.
                    string next = ReadLine(false);
                    if (next == null) return null;
                    next = next.Replace("\\n", "\n");
                    // start is not reset, so the loop rescans the joined text from just after the
                    // opening quote.
                    line = line + "\n" + next;
                }
                else
                {
                    line = ReadLine();
                    if (line == null) return null;
                    line = line.Replace("\\n", "\n");
                    start = 0;
                }

                for (int i = start, imax = line.Length; i < imax; ++i)
                {
                    char c = line[i];

                    // Commas split fields only outside quotes.
                    if (c == ',')
                    {
                        if (!isMultiline)
                        {
                            mTemp.Add(line.Substring(start, i - start));
                            start = i + 1;
                        }
                    }
                    else if (c == '"')
                    {
                        // Inside quotes, a quote at line end closes the field and the row, a quote
                        // followed by another is an escaped pair that is skipped, and any other
                        // quote closes the field. Example: a,"b""c",d gives a, then b"c once
                        // Replace collapses the pair, then d.
                        if (isMultiline)
                        {
                            if (i + 1 >= imax)
                            {
                                mTemp.Add(line.Substring(start, i - start).Replace("\"\"", "\""));
                                return mTemp;
                            }
                            else if (line[i + 1] != '"')
                            {
                                mTemp.Add(line.Substring(start, i - start).Replace("\"\"", "\""));
                                isMultiline = false;
                                // Consumes the comma after a closing quote so that the next field
                                // starts after it.
                                if (line[i + 1] == ',') { ++i; start = i + 1; }
                            }
                            else ++i;
                        }
                        else
                        {
                            start = i + 1;
                            isMultiline = true;
                        }
                    }
                }

                // Adds the last field; for "a," start equals the length, so no empty trailing
                // field is added.
                if (start < line.Length)
                {
                    // An open quote at line end returns to the while loop, which appends the next
                    // physical line.
                    if (isMultiline) continue;
                    mTemp.Add(line.Substring(start, line.Length - start));
                }

                return mTemp;
            }
            return null;
        }
    }
}
