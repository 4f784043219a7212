/*
 * Tests the launcher by running its entry point on a separate STA thread, reading the text of the
 * error form it opens through reflection, and comparing that text with expected messages. Fake
 * game files are written beside the test output directory or its parent before a run and deleted
 * afterwards.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace AssemblerCasinoLauncher.Tests {
    public class LauncherTests {
        private const string NotFound = "bin\\poker.exe не найден рядом с лаунчером.";
        private const string Changed = "bin\\poker.exe был изменен или поврежден. Запуск остановлен.";
        private static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Trimming the trailing separator makes GetParent step up one level instead of returning
        /// the output directory itself.
        /// </summary>
        private static readonly string ParentDir = Directory.GetParent(BaseDir.TrimEnd(Path.DirectorySeparatorChar)).FullName;

        // Runs Main as the program does and returns the error box's text.
        private static string RunLauncher() {
            Thread thread = new Thread(() => Assembly.Load("launcher").EntryPoint.Invoke(null, null));
            // Windows Forms needs a single-threaded apartment for the form the launcher opens.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Polls up to 100 times with 100 ms sleeps, about ten seconds, for an open form that
            // has a private msgbox_text field.
            for (int i = 0; i < 100; i++) {
                foreach (Form form in Application.OpenForms) {
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (text != null) {
                        string message = (string)text.GetValue(form);
                        // Close must run on the form's own thread, hence Invoke; Join then waits
                        // up to ten seconds for the launcher thread to end.
                        form.Invoke(new Action(form.Close));
                        Assert.True(thread.Join(10000));
                        return message;
                    }
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("No error box shown.");
        }

        private static void WriteFakeGame(string dir) {
            Directory.CreateDirectory(Path.Combine(dir, "bin"));
            // The content is not a real executable, so the launcher should refuse it as changed
            // rather than start it.
            File.WriteAllText(Path.Combine(dir, "bin", "poker.exe"), "not the game");
        }

        [Fact]
        public void MissingGameIsReported() {
            Assert.Equal(NotFound, RunLauncher());
        }

        [Fact]
        public void ChangedGameBesideLauncherIsRefused() {
            WriteFakeGame(BaseDir);
            try {
                Assert.Equal(Changed, RunLauncher());
            } finally {
                Directory.Delete(Path.Combine(BaseDir, "bin"), true);
            }
        }

        [Fact]
        public void GameInParentIsFoundOnlyBesideAssets() {
            WriteFakeGame(ParentDir);
            string assets = Directory.CreateDirectory(Path.Combine(ParentDir, "assets")).FullName;
            try {
                // With an assets folder beside it, the parent's bin is used; once assets is
                // removed, the same file is reported as missing.
                Assert.Equal(Changed, RunLauncher());
                Directory.Delete(assets);
                Assert.Equal(NotFound, RunLauncher());
            } finally {
                Directory.Delete(Path.Combine(ParentDir, "bin"), true);
                if (Directory.Exists(assets)) Directory.Delete(assets);
            }
        }
    }
}
