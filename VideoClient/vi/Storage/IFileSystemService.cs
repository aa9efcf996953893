/*
 * Wraps file and directory operations in an interface; GetFileSize returns Int64?, so callers must
 * handle a null size.
 */
using System;
using System.Collections.Generic;

namespace vi.Storage
{
    public interface IFileSystemService
    {
        string[] GetFiles(string dirPath, string s);
        string[] GetDirectories(string dirPath);
        bool Exists(string filePath);
        string[] ReadLines(string filePath);
        void WriteAllLines(string filePath,IEnumerable<string> lines);
        void TryDeleteFile(string filePath);
        Int64? GetFileSize(string toString);
    }
}
