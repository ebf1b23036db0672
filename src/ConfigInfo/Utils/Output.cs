/*
 * Writes a plain-text report to a UTF-8 file, replacing any existing one. It provides underlined
 * titles, headers and indented sections, plus name/value rows whose names are right-aligned to the
 * Justify width so their values line up.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace ConfigInfo.Utils
{
    public class Output : StreamWriter
    {
        protected const int IndentSize = 4;

        int _justify = 30;
        public int Justify
        {
            get { return _justify; }
            set { _justify = value; }
        }

        public Output(string path)
            : base(path, false, Encoding.UTF8)
        {
        }

        public void Title(string Str)
        {
            Str = Str.Trim();
            string underline = new string('-', Str.Length);
            WriteLine(underline);
            WriteLine(Str);
            WriteLine(underline);
            WriteLine();
        }

        public void Header(string Str)
        {
            Str = Str.Trim();
            WriteLine(Str);
            WriteLine(new string('=', Str.Length));
        }

        public void Section(string Str)
        {
            Str = Str.Trim();
            string indent = new string(' ', IndentSize);
            WriteLine(indent + Str);
            WriteLine(indent + new string('-', Str.Length));
        }

        public void FieldValue(string Name, string Value)
        {
            // PadLeft never truncates, so a name wider than Justify pushes its value out of line;
            // with Justify 30, "CPU" gets 27 leading spaces.
            WriteLine("{0}: {1}", Name.PadLeft(_justify), Value);
        }

        public void FieldValue(string Name, List<string> Values)
        {
            // Values must hold at least one item. Later items are indented Justify plus two
            // spaces, matching the ": ", so they sit under the first value.
            FieldValue(Name, Values[0]);
            string indent = new string(' ', _justify);
            for (int i = 1; i < Values.Count; i++)
            {
                WriteLine("{0}  {1}", indent, Values[i]);
            }
        }
    }
}
