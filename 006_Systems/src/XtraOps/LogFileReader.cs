/*
 * Shows the Unity log in a TextMeshPro input field. On every enable, the whole file at
 * Application.consoleLogPath is read through a shared-access stream. The text is then cut with the
 * field's characterLimit before it is assigned.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;

namespace XtraOps
{
    public class LogFileReader : MonoBehaviour
    {
        [SerializeField]
        private TMP_InputField consoleText;
        /// <summary>
        /// Unlike ReadFileContent, a missing file yields a message string rather than null, and
        /// that message is also logged through Debug.LogError.
        /// </summary>
        string ReadLogFile(string _logFilePath)
        {
            if (File.Exists(_logFilePath))
            {
                return File.ReadAllText(_logFilePath);
            }
            else
            {
                Debug.LogError("Log file not found: " + _logFilePath);
                return "Log file not found: " + _logFilePath;
            }
        }

        // This solution works on files being written to by the progress of a program.
        public static string ReadFileContent(string filePath)
        {
            try
            {
                // Any exception, such as a missing path, is caught and written to Console, and the
                // caller gets null instead of text.
                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var sr = new StreamReader(fs))
                {
                    return sr.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An error occurred while reading the file: {ex.Message}");
                return null;
            }
        }

        void RenderContent(string _content)
        {
            _content = StrOps.GetSubstringFromEnd(_content, consoleText.characterLimit);
            consoleText.text = _content;
        }

        private void OnEnable()
        {
            RenderContent(ReadFileContent(Application.consoleLogPath));
        }
    }
}
