/*
 * Finds bin\poker.exe beside the launcher or one directory up, checks its SHA-256 against a fixed
 * hex digest, and starts it only on a match, showing an error box otherwise. The base directory is
 * resolved first because both the check and the game's working directory depend on it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace AssemblerCasinoLauncher {
    internal static class Program {
        private const string ExpectedPokerSha256 = "EADBA9C8C9BD5B7E3CC4CE486ED647C1CE9383D1DCB6EBC94FE755EA1F4BF927";

        [STAThread]
        private static void Main() {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            if (!File.Exists(Path.Combine(baseDir, "bin", "poker.exe"))) {
                // BaseDirectory usually ends with a separator, and without trimming it GetParent
                // would return the same folder instead of its parent.
                DirectoryInfo parent = Directory.GetParent(baseDir.TrimEnd(Path.DirectorySeparatorChar));
                // The parent is adopted only when it holds both an assets folder and
                // bin\poker.exe.
                if (parent != null &&
                    Directory.Exists(Path.Combine(parent.FullName, "assets")) &&
                    File.Exists(Path.Combine(parent.FullName, "bin", "poker.exe"))) {
                    baseDir = parent.FullName;
                }
            }
            string gamePath = Path.Combine(baseDir, "bin", "poker.exe");

            if (!File.Exists(gamePath)) {
                MessageBox.Show("bin\\poker.exe не найден рядом с лаунчером.", "Assembler Casino",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (!VerifyGame(gamePath)) {
                MessageBox.Show("bin\\poker.exe был изменен или поврежден. Запуск остановлен.", "Assembler Casino",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = gamePath;
            // Relative paths inside the game resolve from the resolved base, not the launcher's
            // folder.
            psi.WorkingDirectory = baseDir;
            psi.UseShellExecute = false;
            Process.Start(psi);
        }

        private static bool VerifyGame(string gamePath) {
            try {
                using (SHA256 sha = SHA256.Create())
                using (FileStream stream = File.OpenRead(gamePath)) {
                    // BitConverter yields dash-separated uppercase pairs, so dropping dashes
                    // leaves 64 hex characters to compare with the constant.
                    string hash = BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "");
                    return string.Equals(hash, ExpectedPokerSha256, StringComparison.OrdinalIgnoreCase);
                }
            } catch {
                return false;
            }
        }
    }
}
