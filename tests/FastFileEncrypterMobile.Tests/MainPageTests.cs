/*
 * End-to-end tests that drive the desktop head through standard input and check its standard
 * output and the files it writes. The storage root, with its Encrypted and Decrypted folders,
 * lands inside each test's temporary folder, which is deleted afterwards. Input lines are either
 * screen commands or paths that the file picker reads.
 */
using System;
using System.IO;
using System.Text;
using FastFileEncrypterMobile.Desktop;
using Xunit;

namespace FastFileEncrypterMobile.Tests
{
    // Each test starts the app as its head does, with HOME in a fresh folder, and plays the user's input lines.
    public class MainPageTests : IDisposable
    {
        private readonly string home = Directory.CreateTempSubdirectory().FullName;

        private readonly string plainFile;

        private readonly string encryptedFile;

        private readonly string decryptedFile;

        public MainPageTests()
        {
            // On Unix-like systems UserProfile is read from HOME, which moves GetPath's storage
            // root into the temporary folder.
            Environment.SetEnvironmentVariable("HOME", this.home);
            string storageRoot = Path.Combine(this.home, "PririRixs", "FastFileEncrypter");
            this.plainFile = Path.Combine(this.home, "note.txt");
            this.encryptedFile = Path.Combine(storageRoot, "Encrypted", "enc_note.txt");
            // Decryption picks the encrypted copy, so the expected decrypted name carries both
            // prefixes.
            this.decryptedFile = Path.Combine(storageRoot, "Decrypted", "dec_enc_note.txt");
            File.WriteAllText(this.plainFile, "The quick brown fox jumps over the lazy dog.");
        }

        public void Dispose() => Directory.Delete(this.home, true);

        private static string Run(params string[] lines)
        {
            var output = new StringWriter();
            // The trailing newline ends the last line; once input runs out, ReadLine returns null,
            // the screen loop stops and Main returns.
            Console.SetIn(new StringReader(string.Join("\n", lines) + "\n"));
            Console.SetOut(output);
            Program.Main();
            return output.ToString();
        }

        /// <summary>
        /// The line after the select tap is no screen command: the file picker consumes it as the
        /// path to pick.
        /// </summary>
        private string[] Encrypt(string password) => ["btnEncSelInput", this.plainFile, "tbPsw=" + password, "btnEncStart"];

        private string[] Decrypt(string password) => ["btnDecSelInput", this.encryptedFile, "tbPsw=" + password, "btnDecStart"];

        [Fact]
        public void StartMakesTheEncryptedAndDecryptedFolders()
        {
            Run();
            Assert.True(Directory.Exists(Path.GetDirectoryName(this.encryptedFile)));
            Assert.True(Directory.Exists(Path.GetDirectoryName(this.decryptedFile)));
        }

        [Fact]
        public void EncryptThenDecryptGivesTheOriginalBytes()
        {
            Run([.. this.Encrypt("secret"), .. this.Decrypt("secret")]);
            Assert.NotEqual(File.ReadAllBytes(this.plainFile), File.ReadAllBytes(this.encryptedFile));
            Assert.Equal(File.ReadAllBytes(this.plainFile), File.ReadAllBytes(this.decryptedFile));
        }

        [Fact]
        public void WrongPasswordFailsAndLeavesNoFile()
        {
            string output = Run([.. this.Encrypt("secret"), .. this.Decrypt("wrong")]);
            Assert.Contains("[Decryption failure]", output);
            Assert.False(File.Exists(this.decryptedFile));
            // The screen prints after every line, so the output ends with the last view, the Share
            // button, disabled after the failed decryption.
            Assert.EndsWith("Share (disabled)", output.TrimEnd());
        }

        [Fact]
        public void StartWithoutPasswordAlertsAndWritesNothing()
        {
            string output = Run("btnEncSelInput", this.plainFile, "btnEncStart");
            Assert.Contains("[Unable to start operation!]", output);
            Assert.False(File.Exists(this.encryptedFile));
        }

        [Fact]
        public void ShareHandsTheEncryptedFileToTheShareSheet()
        {
            // The first Share tap comes before any file is encrypted and must not reach the share
            // sheet, hence exactly one such line.
            string output = Run(["btnEncShare", .. this.Encrypt("secret"), "btnEncShare"]);
            Assert.Single(output.Split('\n'), line => line.StartsWith("[Share sheet]"));
            Assert.Contains("[Share sheet] Share encrypted file: " + this.encryptedFile, output);
        }

        [Fact]
        public void AesDecryptUndoesAesEncrypt()
        {
            // With no input, Run only registers the head's services and returns, before the page
            // is built directly.
            Run();
            var page = new MainPage();
            byte[] plain = File.ReadAllBytes(this.plainFile);
            byte[] password = Encoding.UTF8.GetBytes("secret");
            Assert.Equal(plain, page.AES_Decrypt(page.AES_Encrypt(plain, password), password));
        }
    }
}
