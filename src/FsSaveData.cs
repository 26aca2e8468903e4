/*
 * Stores one byte array in a file under the application's persistent data folder. The data is
 * XORed with a fixed keyword and written as decimal text. Init must run first because it builds
 * the folder and file paths, and Save and Load do nothing until it has. The file holds a four-byte
 * version number followed by the encoded text, and Load rejects any file whose version differs.
 */
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace LORNEREX
{
    public class FsSaveData
    {
        // セーブファイルパス.
        string filePath;

        // 初期化フラグ.
        bool isInit;

        // ディレクトリパス.
        string directoryPath;
        // キーワード.
        private string keyword = "SAVE_KEY_PLACEHOLDER";

        public void Init()
        {
            // Repeated calls keep the first paths. Terminate clears the flag, which makes Save and
            // Load no-ops until Init runs again.
            if (isInit) return;

            // ディレクトリパス.
            directoryPath = string.Format("{0}/{1}", Application.persistentDataPath, "BBSave");

            // セーブファイルパス.
            filePath = string.Format("{0}/{1}", directoryPath, "BBSaveData");

            isInit = true;
        }   // Init()

        public void Terminate()
        {
            if (!isInit) return;

            isInit = false;
        }   // Terminate()

        /// <summary>
        /// Ignores the init flag. Before Init the path is null, File.Exists returns false, and
        /// nothing is deleted.
        /// </summary>
        public void Delete()
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }   // Delete()

        /// <summary>
        /// Each byte is XORed with the keyword byte at the same index modulo the key length and
        /// written as exactly three decimal digits. A result byte of 7 becomes "007" and 200 stays
        /// "200", so n input bytes become 3n characters.
        /// </summary>
        public string Encryption(byte[] _data)
        {
            byte[] data = _data;
            byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes(keyword);

            // 文字列へ変換して返す.
            return data.Select((t, i) => (byte)(t ^ keyBytes[i % keyBytes.Length])).Aggregate("", (x, y) => x + string.Format("{0:000}", y));
        }

        /// <summary>
        /// Reads the text in three-digit groups and XORs each value with the key byte at that
        /// position. Characters after the last full group are ignored, so a 7-character string
        /// yields 2 bytes. A group outside 0 to 255 makes byte.Parse throw.
        /// </summary>
        public byte[] Decryption(string _data)
        {
            byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes(keyword);
            string encryptedText = _data;

            // byte列へ変換して返す.
            return Enumerable
                .Repeat<byte>(0, encryptedText.Length / 3)
                .Select((t, i) => byte.Parse(encryptedText.Substring(i * 3, 3)))
                .Select((t, i) => (byte)(t ^ keyBytes[i % keyword.Length]))
                .ToArray();
        }

        public void Save(byte[] saveData)
        {
            if (!isInit) return;

            // Only IOException is caught, and it is dropped, so a failed write returns silently.
            // FileMode.Create truncates any previous save, so each Save replaces the whole file.
            try
            {
                // フォルダが存在しなければ作る.
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                string tmpData = Encryption(saveData);

                // 書き込みモードでファイルを開く.
                using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    // バイナリライター.
                    using (BinaryWriter writer = new BinaryWriter(fs))
                    {
                        // バージョン情報を書き込む.
                        writer.Write(8);

                        // データを書き込む.
                        writer.Write(System.Text.Encoding.UTF8.GetBytes(tmpData));
                    }
                }

            }
            catch (IOException)
            {
            }
        }   // Save()

        public bool Load(ref byte[] loadData)
        {
            if (!isInit)
            {
                loadData = null;
                return false;
            }

            // フォルダが存在しなければ作る.
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            // ファイルが存在する場合.
            if (File.Exists(filePath))
            {
                // ロードモードでファイルを開く.
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    // バイナリリーダー.
                    using (BinaryReader reader = new BinaryReader(fs))
                    {
                        // Reads the four-byte version that Save wrote. Any other value returns
                        // false and leaves loadData as it was passed in.
                        int version = reader.ReadInt32();
                        if (version != 8)
                        {
                            return false;
                        }

                        // 可変長のバイトデータを読み込む.
                        byte[] readValue = reader.ReadBytes((int)fs.Length);
                        // ReadBytes is asked for the whole file length but returns only the bytes
                        // left after the version, so readValue holds just the encoded digits.
                        string tmpData = System.Text.Encoding.UTF8.GetString(readValue);
                        byte[] result = Decryption(tmpData);
                        loadData = result;
                    }
                }
            }
            else
            {
                loadData = null;
                return false;
            }

            return true;
        }   // Load()
    }
}
