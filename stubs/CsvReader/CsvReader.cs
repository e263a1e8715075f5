// Stand-in for the CsvReader of the ElencySolutions.CsvHelper library, which no registry serves.
// It has only the members that FileOps calls and hands the parsing on to the CsvHelper package.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using CsvHelper;

namespace ElencySolutions.CsvHelper
{
    public sealed class CsvReader : IDisposable
    {
        private readonly StreamReader reader;
        private readonly CsvParser parser;

        public CsvReader(string filePath, Encoding encoding)
        {
            reader = new StreamReader(filePath, encoding);
            parser = new CsvParser(reader, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The fields of the record last read, or null once the file has no more records.
        /// </summary>
        public List<string> Fields { get; private set; }

        public bool ReadNextRecord()
        {
            Fields = parser.Read() ? parser.Record.ToList() : null;
            return Fields != null;
        }

        public void Dispose()
        {
            parser.Dispose();
            reader.Dispose();
        }
    }
}
