/*
 * Global static settings: a CSV-header flag and a DataTable-transforming delegate.
 */
using System;
using System.Data;

namespace selneLor
{
    public class Config
    {
        public static bool AddHeadersToCSV { get; set; }
        public static Func<DataTable, String, DataTable> DataTransformer { get; set; }
    }
}
