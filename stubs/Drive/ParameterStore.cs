// Part of the stand-in for the drive (a G120XA or a V20, a device that is not here): its parameters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Drive
{
    /// <summary>One parameter of the drive: its data type, drive object and values (one per index).</summary>
    public class Parameter
    {
        public int Number;
        public string Type;
        public int DriveObject = 2;
        public bool IsArray;
        public List<uint> Values = new List<uint> { 0 };

        public bool Is32Bit { get { return Type == "U32" || Type == "I32" || Type == "FLOAT"; } }

        public string Show(int index)
        {
            uint v = Values[index];
            if (Type == "FLOAT") return BitConverter.ToSingle(BitConverter.GetBytes(v), 0).ToString(CultureInfo.InvariantCulture);
            if (Type == "I16") return ((short)v).ToString();
            if (Type == "I32") return ((int)v).ToString();
            return v.ToString();
        }
    }

    /// <summary>
    /// The drive's parameters, shared by its links. A seed file gives them, one a line:
    ///   number[@driveObject] type[[]] value [value ...]     e.g. "p1080 Float 0", "r2139 U16 0x8",
    ///   "p971@1 U16 0", "P0731 U32[] 0 1" (an array: "[]" after the type, a value per index).
    /// The number may carry its r/p/P letter; types are U8, U16, I16, U32, I32, Float; values are
    /// decimal, hex (0x...) or, for Float, a decimal fraction. A later line for the same number
    /// replaces the earlier one. "pzd N" gives the number of process-data bytes in a USS telegram,
    /// '#' starts a comment.
    /// </summary>
    public class ParameterStore
    {
        readonly Dictionary<int, Parameter> parameters = new Dictionary<int, Parameter>();
        public int PzdBytes = 8;

        public void LoadSeed(string path)
        {
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Split('#')[0].Trim();
                if (line.Length == 0) continue;
                string[] f = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (f[0] == "pzd") { PzdBytes = int.Parse(f[1]); continue; }
                string[] numberAndObject = f[0].TrimStart('r', 'p', 'R', 'P').Split('@');
                var p = new Parameter { Number = int.Parse(numberAndObject[0]), Type = f[1].Replace("[]", "").ToUpperInvariant(), IsArray = f[1].EndsWith("[]") };
                if (numberAndObject.Length > 1) p.DriveObject = int.Parse(numberAndObject[1]);
                if (f.Length > 2) p.Values.Clear();
                for (int i = 2; i < f.Length; i++) p.Values.Add(Parse(p.Type, f[i]));
                Define(p);
            }
        }

        /// <summary>
        /// Defines every parameter of a parameter list workbook (first sheet: a header row, then
        /// number with its r/p letter in column A and data type in column C) with the value 0.
        /// </summary>
        public void LoadList(string path)
        {
            NPOI.SS.UserModel.IWorkbook book;
            using (var file = File.OpenRead(path)) book = NPOI.SS.UserModel.WorkbookFactory.Create(file);
            NPOI.SS.UserModel.ISheet sheet = book.GetSheetAt(0);
            for (int r = 1; r <= sheet.LastRowNum; r++)
            {
                NPOI.SS.UserModel.IRow row = sheet.GetRow(r);
                if (row == null || row.GetCell(0) == null) continue;
                Define(new Parameter { Number = int.Parse(row.GetCell(0).ToString().TrimStart('r', 'p', 'R', 'P')), Type = row.GetCell(2).ToString().ToUpperInvariant() });
            }
        }

        public void Define(Parameter p) { parameters[p.Number] = p; }

        public Parameter Find(int number)
        {
            Parameter p;
            return parameters.TryGetValue(number, out p) ? p : null;
        }

        /// <summary>Stores a value received over a link and prints the change.</summary>
        public void Change(Parameter p, int index, uint value)
        {
            if (p.Type == "U8") value &= 0xFF;
            else if (!p.Is32Bit) value &= 0xFFFF;
            lock (this)
            {
                p.Values[index] = value;
                Console.WriteLine("P{0}[{1}] = {2} (DO {3})", p.Number, index, p.Show(index), p.DriveObject);
            }
        }

        static uint Parse(string type, string text)
        {
            if (text.StartsWith("0x")) return uint.Parse(text.Substring(2), NumberStyles.HexNumber);
            if (type == "FLOAT") return BitConverter.ToUInt32(BitConverter.GetBytes(float.Parse(text, CultureInfo.InvariantCulture)), 0);
            long v = long.Parse(text);
            return type == "I16" ? (ushort)(short)v : (uint)v;
        }
    }
}
