// Stand-in for Android.Database (Mono.Android): a cursor over rows of strings.
using System;

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int Count { get; }
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
        void Close();
    }

    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        readonly string[] _columns;
        readonly string[][] _rows;
        int _position = -1;

        public MatrixCursor(string[] columnNames, string[][] rows) { _columns = columnNames; _rows = rows; }

        public int Count => _rows.Length;

        public bool MoveToFirst() { _position = 0; return _rows.Length > 0; }

        /// <summary>
        /// Only the exact name matches here, whereas Android's cursor ignores case and drops any
        /// prefix up to the last dot.
        /// </summary>
        public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);

        public int GetColumnIndexOrThrow(string columnName)
        {
            var index = GetColumnIndex(columnName);
            return index >= 0 ? index : throw new ArgumentException($"column '{columnName}' does not exist");
        }

        public string GetString(int columnIndex)
        {
            if (_position < 0 || _position >= _rows.Length) throw new IndexOutOfRangeException($"Index {_position} requested, with a size of {_rows.Length}");
            return _rows[_position][columnIndex];
        }

        /// <summary>Its rows are plain arrays, so there is nothing to release.</summary>
        public void Close() { }
    }
}
