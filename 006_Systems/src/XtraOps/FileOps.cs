/*
 * Wraps common System.IO file and directory calls so that paths first pass through AsLongPath,
 * which adds the Windows extended-length prefix once a path reaches 250 characters. Most public
 * members follow one pattern: convert each path argument through the private AsLongPath_INTERNAL
 * forwarder, then call the matching File, Directory, FileInfo or DirectoryInfo method. AsShortPath
 * and AsCorrectedPath go the other way and strip the prefix from paths short enough not to need
 * it. The class holds no state beyond its constants. MoveFile_UNC catches and logs its errors
 * through DebugOps.LogError, while the other wrappers let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace XtraOps
{
    public static class FileOps
    {
        /// <summary>
        /// Result type of IsFilePathOrDirectory, which returns FilePath, DirectoryPath or Invalid.
        /// </summary>
        public enum PathType
        {
            FilePath,
            DirectoryPath,
            Both,
            Invalid
        }
        /// <summary>
        /// Length in characters at or above which AsLongPath prefixes a path; AsCorrectedPath uses
        /// the same cutoff.
        /// </summary>
        private const int UNCPathLength = 250;

        /// <summary>
        /// Windows extended-length prefix for local paths; for example, "C:\x" becomes "\\?\C:\x".
        /// </summary>
        public const string UNCPrefix = @"\\?\";

        /// <summary>
        /// Extended-length form for network shares; its 8 characters are what AsShortPath skips.
        /// </summary>
        public const string NetworkUNCPrefix = @"\\?\UNC\";


        #region UNC Helper Functions

        /// <summary>
        /// Format a path as a UNC path. 
        /// </summary>
        /// <param name="_path">Original path to be checked or appended with 
        /// the UNC paths extensions.</param>
        /// <returns>UNC version of <paramref name="_path"/> if the path is 
        /// longer than max path length. Otherwise, the original path is returned 
        /// unchanged.</returns>
        public static string AsLongPath(this string _path)
        {
            // Check for null 
            if (string.IsNullOrEmpty(_path))
            {
                return _path;
            }

            // Then test the length of the path
            if (_path.Length < UNCPathLength)
            {
                // For example, a 249-character path comes back unchanged, while a 250-character
                // one gets a prefix.
                return _path;
            }
            else
            {
                // Check the beginning of the string to see if it is already a 
                // UNC path
                if (_path.StartsWith(UNCPrefix))
                {
                    // Both prefixed forms begin with UNCPrefix, so a path that already carries
                    // either is never prefixed twice. A long "\\server\share\..." becomes
                    // "\\?\UNC\server\share\...".
                    return _path;
                }
                else
                {
                    // If the path starts with "\\" then it is a network mapped 
                    // drive and requires a different format when appending the 
                    // path extensions.
                    if (_path.StartsWith(@"\\"))
                    {
                        // Remove the first two slashes and append the path 
                        // extensions
                        return NetworkUNCPrefix + _path.Substring(2);
                    }
                    else
                    {
                        // Insert UNC syntax at the beginning of the path
                        return UNCPrefix + _path;
                    }
                }
            }
        }
        /// <summary>
        /// Private forwarder that every wrapper in this class calls; it behaves exactly like
        /// AsLongPath.
        /// </summary>
        private static string AsLongPath_INTERNAL(this string _path) => AsLongPath(_path);

        /// <summary>
        /// Reverses AsLongPath: "\\?\UNC\server\share" becomes "\\server\share". Otherwise every
        /// occurrence of "\\?\" is removed, so "\\?\C:\x" becomes "C:\x". A null path throws at
        /// StartsWith.
        /// </summary>
        public static string AsShortPath(this string _path)
        {
            if (_path.StartsWith(NetworkUNCPrefix))
            {
                return @"\\" + _path[8..];
            }
            return _path.Replace(UNCPrefix, "");
        }
        #endregion

        #region FILE OPERATIONS
        /// <summary>
        /// Picks the form by total length, counting any prefix. Paths of 250 or more characters go
        /// through AsLongPath, which leaves an already-prefixed path alone; shorter paths have
        /// their prefix stripped.
        /// </summary>
        public static string AsCorrectedPath(this string _path) => _path.Length >= UNCPathLength ? AsLongPath_INTERNAL(_path) : _path.AsShortPath();

        /// <summary>
        /// The destination is always converted. The source is converted only when its full name
        /// reaches 260 characters or its folder 248, and a note is then written with
        /// Console.WriteLine. Exceptions from FileInfo.CopyTo, such as an existing destination with
        /// overwrite false, reach the caller.
        /// </summary>
        public static void CopyTo_UNC(this FileInfo _fileInfo, string destFileName, bool overwrite)
        {
            destFileName = AsLongPath_INTERNAL(destFileName);
            if (_fileInfo.FullName.Length >= 260 || _fileInfo.DirectoryName.Length >= 248)
            {
                _fileInfo = new FileInfo(AsLongPath_INTERNAL(_fileInfo.FullName));
                Console.WriteLine("\nCopyTo_UNC(): [WARNING] _fileInfo was too long and required conversion.");
            }
            _fileInfo.CopyTo(AsLongPath_INTERNAL(destFileName), overwrite);
        }

        /// <summary>
        /// Any exception from File.Move is caught and logged with both converted paths and the full
        /// exception text, so the caller gets neither an exception nor a success flag.
        /// </summary>
        public static void MoveFile_UNC(string sourceFileName, string destFileName)
        {
            sourceFileName = AsLongPath_INTERNAL(sourceFileName);
            destFileName = AsLongPath_INTERNAL(destFileName);

            try
            {
                File.Move(sourceFileName, destFileName);
            }
            catch (Exception ex)
            {
                DebugOps.LogError("[ERROR] " + ex.Message + "\n" +
                    "*ARGS:" + "\n" +
                    $"    sourceFileName: {sourceFileName}" + "\n" +
                    $"    destFileName: {destFileName}" + "\n" +
                    $"*DETAILS: {ex}");
            }
        }
        /// <summary>
        /// File.Move renames when both paths share a folder. newFileName is a full destination
        /// path, so a bare name resolves against the process's current directory.
        /// </summary>
        public static void RenameFile_UNC(string sourceFileName, string newFileName) => MoveFile_UNC(sourceFileName, newFileName);

        /// <summary>
        /// File.GetLastWriteTime returns a fixed placeholder date for a missing file instead of
        /// throwing, so existence is checked first. The exception carries the caller's unconverted
        /// path, and the time returned is local.
        /// </summary>
        public static DateTime GetLastWriteTime_UNC(string path)
        {
            string _path = AsLongPath_INTERNAL(path);
            if (!File.Exists(_path))
            {
                throw new FileNotFoundException("File not found!", path);
            }

            return File.GetLastWriteTime(_path);
        }
        #endregion
        #region FILE FUNCTIONS
        /// <summary>
        /// The file test runs first; the AsLongPath call inside FileExists_UNC changes nothing on
        /// the already-converted path.
        /// </summary>
        public static PathType IsFilePathOrDirectory(string _path)
        {
            _path = AsLongPath_INTERNAL(_path);

            if (FileExists_UNC(_path))
            {
                return PathType.FilePath;
            }
            else if (DirectoryExists(_path))
            {
                return PathType.DirectoryPath;
            }
            else
            {
                return PathType.Invalid;
            }
        }

        /// <summary>
        /// Tries Directory.Exists for non-blank paths and falls back to DirectoryInfo.Exists; a
        /// null path reaches the DirectoryInfo constructor, which throws ArgumentNullException. No
        /// long-path conversion happens here, whereas DirectoryExistsLong adds it.
        /// </summary>
        public static bool DirectoryExists(string _path)
        {
            if (!string.IsNullOrWhiteSpace(_path) && Directory.Exists(_path))
            {
                return true;
            }
            else
            {
                if (new DirectoryInfo(_path).Exists)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public static bool FileExists_UNC(string _filePath) => File.Exists(AsLongPath_INTERNAL(_filePath));

        public static bool DirectoryExistsLong(string _dirPath) => DirectoryExists(AsLongPath_INTERNAL(_dirPath));

        /// <summary>
        /// Returns the DirectoryInfo for the converted path and creates the folder, with any
        /// missing parents, if it is absent; an existing folder is left untouched.
        /// </summary>
        public static DirectoryInfo EnsureDirectoryExists_UNC(string _dirPath)
        {
            var _path = AsLongPath_INTERNAL(_dirPath);
            DirectoryInfo _dir = new DirectoryInfo(_path);

            if (!_dir.Exists)
            {
                _dir.Create();
            }
            return _dir;
        }

        public static bool PathExistsLong(this string _path) => IsFilePathOrDirectory(AsLongPath_INTERNAL(_path)) != PathType.Invalid;

        /// <summary>
        /// Guarantees exactly one trailing separator; with '\' as the separator, "C:\a\\" and
        /// "C:\a" both become "C:\a\".
        /// </summary>
        public static string AsDirPath(string _path) => _path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

        /// <summary>
        /// Every double quote is removed first, so a quoted pasted path works. An existing
        /// directory comes back as given and an existing file yields its parent folder; anything
        /// else returns false with an empty result.
        /// </summary>
        public static bool TryGetPathAsDirectory(string _filePath, out string _pathAsDirectory)
        {
            _pathAsDirectory = "";
            if (string.IsNullOrEmpty(_filePath))
                return false;

            _filePath = _filePath.Replace("\"", "");

            if (DirectoryExists(_filePath))
            {
                _pathAsDirectory = _filePath;
                return true;
            }
            else if (FileExists_UNC(_filePath))
            {
                _pathAsDirectory = Path.GetDirectoryName(_filePath);
                return true;
            }
            else return false;
        }
        #endregion
        #region FILE HELPERS
        [Unused]
        static string GetFileExtension(string _filePath) => new FileInfo(_filePath).Extension;
        [Unused]
        public static string GetFileName(string _filePath) => Path.GetFileName(_filePath);
        #endregion
        /// <summary>
        /// Joins two parts with exactly one separator between them, so "C:\a\" and "\b" give
        /// "C:\a\b", then converts the result if it is long.
        /// </summary>
        public static string PathCombine_UNC(string _path1, string _path2) => AsLongPath_INTERNAL(AsDirPath(_path1) + _path2.TrimStart(Path.DirectorySeparatorChar));
        /// <summary>
        /// Appends each part with its trailing separators replaced by one and trims the final one,
        /// so "C:\a\", "b" and "c" give "C:\a\b\c". Leading separators of later parts are kept as
        /// they are.
        /// </summary>
        public static string PathCombine_UNC(params string[] _paths)
        {
            StringBuilder _strBuilder = new ();
            foreach (string _path in _paths)
            {
                _strBuilder.Append(_path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
            }
            return AsLongPath_INTERNAL(_strBuilder.ToString().TrimEnd(Path.DirectorySeparatorChar));
        }
        #region DIRECTORY OPERATIONS
        /// <summary>
        /// Without recursive, Directory.Delete fails on a non-empty folder; the two-argument form
        /// removes the contents when recursive is true.
        /// </summary>
        public static void Delete(string path) => Directory.Delete(AsLongPath_INTERNAL(path));
        public static void Delete(string path, bool recursive) => Directory.Delete(AsLongPath_INTERNAL(path), recursive);

        /// <summary>
        /// Enumerate overloads yield entries lazily, while Get overloads build full arrays. Entries
        /// are built on the converted path, so they keep a \\?\ prefix whenever one was added.
        /// </summary>
        public static IEnumerable<string> EnumerateFiles(string path) => Directory.EnumerateFiles(AsLongPath_INTERNAL(path));
        public static IEnumerable<string> EnumerateFiles(string path, string searchPattern) => Directory.EnumerateFiles(AsLongPath_INTERNAL(path), searchPattern);
        public static IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOption) => Directory.EnumerateFiles(AsLongPath_INTERNAL(path), searchPattern, searchOption);

        public static IEnumerable<string> EnumerateDirectories(string path) => Directory.EnumerateDirectories(AsLongPath_INTERNAL(path));
        public static IEnumerable<string> EnumerateDirectories(string path, string searchPattern) => Directory.EnumerateDirectories(AsLongPath_INTERNAL(path), searchPattern);
        public static IEnumerable<string> EnumerateDirectories(string path, string searchPattern, SearchOption searchOption) => Directory.EnumerateDirectories(AsLongPath_INTERNAL(path), searchPattern, searchOption);

        public static string[] GetDirectories(string path) => Directory.GetDirectories(AsLongPath_INTERNAL(path));
        public static string[] GetDirectories(string path, string searchPattern) => Directory.GetDirectories(AsLongPath_INTERNAL(path), searchPattern);
        public static string[] GetDirectories(string path, string searchPattern, SearchOption searchOption) => Directory.GetDirectories(AsLongPath_INTERNAL(path), searchPattern, searchOption);

        public static string[] GetFiles(string _path) => Directory.GetFiles(AsLongPath_INTERNAL(_path));
        public static string[] GetFiles(string path, string searchPattern) => Directory.GetFiles(AsLongPath_INTERNAL(path), searchPattern);
        public static string[] GetFiles(string path, string searchPattern, SearchOption searchOption) => Directory.GetFiles(AsLongPath_INTERNAL(path), searchPattern, searchOption);

        public static DirectoryInfo GetParent(string _path) => Directory.GetParent(AsLongPath_INTERNAL(_path));

        /// <summary>
        /// Both folder paths are converted independently, so one can gain a prefix while the other
        /// does not.
        /// </summary>
        public static void Move(string sourceDirName, string destDirName) => Directory.Move(AsLongPath_INTERNAL(sourceDirName), AsLongPath_INTERNAL(destDirName));


        /// <summary>
        /// The result comes from the converted path and keeps any prefix it gained; AsShortPath
        /// removes it.
        /// </summary>
        public static string GetDirectoryName(this string _path) => Path.GetDirectoryName(AsLongPath_INTERNAL(_path));


        #endregion
    }
}
