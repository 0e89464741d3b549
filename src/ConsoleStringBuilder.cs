/*
 * Lays out text in an in-memory grid of fixed-width character rows, then prints it in one go. A
 * cursor pair picks the cell; moving the row cursor down grows the grid with space-filled rows,
 * and Write fills cells left to right, wrapping to column 0 of the next row at the width.
 * WriteHorizontalLine and WriteNice build on Write for banners and for word-wrapped, indented
 * paragraphs. Rows are only added by the CursorTop setter, so a row must be reached through it
 * before Write touches that row.
 */
using System;
using System.Collections.Generic;

namespace CLParser
{
    internal class ConsoleStringBuilder
    {
        public int WindowWidth { get; }
        public int CursorLeft
        {
            get { return CursorPosition.Item1; }
            // CursorPosition is a field, so this writes into the stored tuple; the column is not
            // limited here, and Write wraps it when it reaches the width.
            set { CursorPosition.Item1 = value; }
        }

        public int CursorTop
        {
            get { return CursorPosition.Item2; }
            set
            {
                // Moving to row 3 on an empty grid adds rows 0 through 3, each made of WindowWidth
                // spaces.
                if (value > ConsoleText.Count - 1)
                {
                    while (ConsoleText.Count - 1 < value)
                    {
                        var newLine = new char[WindowWidth];
                        
                        for (var i = 0; i < newLine.Length; i++)
                        {
                            newLine[i] = ' ';
                        }
                        ConsoleText.Add(newLine);
                    }                    
                }
                CursorPosition.Item2 = value;
            }
        }
                
        private List<char[]> ConsoleText;

        public ValueTuple<int, int> CursorPosition;

        public ConsoleStringBuilder(int width)
        {
            ConsoleText = new List<char[]>();
            WindowWidth = width;
        }

        public void SetCursorPosition(int left, int top)
        {
            CursorLeft = left;
            CursorTop = top;
        }

        public void Write(string text)
        {
            foreach (var singleChar in text)
            {
                // A cursor at or past the width moves to the next row before writing, so a full
                // row leaves CursorLeft at WindowWidth until the next character.
                if (CursorLeft >= WindowWidth)
                {
                    CursorLeft = 0;
                    CursorTop += 1;
                }
                ConsoleText[CursorTop][CursorLeft++] = singleChar;
            }
        }

        public void WriteHorizontalLine(char line, string text = "")
        {
            // Example at width 40 with " ABOUT ": ten markers, the 7-character label up to column
            // 17, then 23 markers fill the row to column 40.
            CursorTop++;
            var fullLine = "";
            for (var i = 0; i < 10; i++)
            {
                fullLine += line.ToString();
            }
            Write(fullLine);
            Write(text);
            fullLine = "";
            for (var i = CursorLeft; i < WindowWidth; i++)
            {
                fullLine += line.ToString();
            }
            Write(fullLine);
            CursorTop++;
        }

        public void WriteNice(string words, int indentation)
        {
            var wordArray = words.Split(' ');
            CursorLeft = indentation;

            foreach (var item in wordArray)
            {
                var wroteLongWord = false;
                while (true)
                {
                    if (CursorLeft == 0 && indentation != 0)
                    {
                        CursorLeft = indentation;
                        continue;
                    }
                    // A word too long for one indented line is written anyway, and Write breaks it
                    // mid-word and continues at column 0 of the next row.
                    if (CursorLeft == indentation && item.Length + indentation > WindowWidth)
                    {
                        Write(string.Format("{0} ", item));
                        wroteLongWord = true;
                        break;
                    }
                    // Example at width 20, indent 2, cursor at 15: a 6-letter word would reach 21,
                    // so it moves to column 2 of the next row.
                    if (CursorLeft + item.Length > WindowWidth)
                    {
                        SetCursorPosition(indentation, CursorTop + 1);
                        continue;
                    }
                    break;
                }
                if (wroteLongWord)
                {
                    continue;
                }
                // A word that ends exactly at the width gets no trailing space, which leaves the
                // cursor at WindowWidth so the next word moves down.
                if (CursorLeft + item.Length == WindowWidth)
                {
                    Write(string.Format("{0}", item));
                }
                else if (CursorLeft + item.Length < WindowWidth)
                {
                    Write(string.Format("{0} ", item));
                }
            }
            // Leaves the cursor at the start of the next row, so consecutive calls stack
            // paragraphs.
            SetCursorPosition(0, CursorTop + 1);
        }

        public void WriteToConsole()
        {
            // Rows are written with no newline; each row is as wide as the window, so the
            // console's own wrapping starts the next row.
            foreach (var line in ConsoleText)
            {
                Console.Write(line);
            }
        }
    }
}
