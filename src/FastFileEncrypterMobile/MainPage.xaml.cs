/*
 * Drives a two-tab style page that encrypts or decrypts a single user-picked file with a password,
 * writing results under "Encrypted" and "Decrypted" folders below a platform-supplied storage
 * root. Picking a file keeps its stream in a static field and proposes an "enc_" or "dec_" output
 * name. Start validates the inputs and hands paths and password to a BackgroundWorker, which first
 * copies the picked stream to the output path and then transforms that copy in place with
 * AES256CBC_Hashed. The completion handler reports the outcome, re-enables Start and enables Share
 * only on success.
 */
using System;
using System.ComponentModel;
using RaptorLibrary.Encryption;
using System.Security.Cryptography;
using System.IO;
using Plugin.FilePicker;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RaptorLibrary.BuilderClasses;
using Plugin.FilePicker.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace FastFileEncrypterMobile
{

    [DesignTimeVisible(false)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Static, so the picked stream outlives a page instance and is shared by every MainPage;
        /// the worker threads read it through encInput.
        /// </summary>
        private static System.IO.Stream EncInput;

        private static System.IO.Stream DecInput;

        /// <summary>
        /// Instance-style wrapper over the static EncInput; both read and write go straight to the
        /// shared field.
        /// </summary>
        private System.IO.Stream encInput
        {
            get
            {
                return EncInput;
            }
            set
            {
                EncInput = value;
            }
        }

        private System.IO.Stream decInput
        {
            get
            {
                return DecInput;
            }
            set
            {
                DecInput = value;
            }
        }

        /// <summary>
        /// Filled in the constructor from the platform IGetPath service; the two subdirectory paths
        /// are derived from it.
        /// </summary>
        private string storagePathRoot = "";

        private string encSubdir = "";

        private string decSubdir = "";


        public MainPage()
        {
            InitializeComponent();

            this.storagePathRoot = DependencyService.Get<IGetPath>().GetPath();
            this.encSubdir = System.IO.Path.Combine(this.storagePathRoot, "Encrypted");
            this.decSubdir = System.IO.Path.Combine(this.storagePathRoot, "Decrypted");

            // Not awaited (async void), so the constructor returns before permission is granted or
            // the folders exist.
            this.GetPermissions();
        }

        private async void GetPermissions()
        {
            await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Storage);
            // Loops until storage permission is granted, alerting and asking again each time, so
            // the user cannot get past this without granting it.
            while (await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage) != PermissionStatus.Granted)
            {
                await this.DisplayAlert("Permissions needed!", "In order to encrypt and/or decrypt files on your phone, this app needs permission to write and read your storage.\r\n" +
                                                               "\r\n" +
                                                               "It will never access a file that you did not have selected in the file browser. Moreover, this app never scans your file system: " +
                                                               "You will use the internal file browser to select a file (just the file path is transferred).\r\n" +
                                                               "\r\n" +
                                                               "Please give access to this permission or close the app!", "OK");
                await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Storage);
            }

            // The folders are created only after permission, since writing under the storage root
            // needs it.
            if (!Directory.Exists(this.encSubdir)) { Directory.CreateDirectory(this.encSubdir); }
            if (!Directory.Exists(this.decSubdir)) { Directory.CreateDirectory(this.decSubdir); }
        }

        private async void btnEncSelInput_Clicked(object sender, EventArgs e)
        {
            // Share is disabled and both fields cleared first, so a cancelled pick leaves no stale
            // output name pointing at an older result.
            this.btnEncShare.IsEnabled = false;
            this.tbEncInput.Text = this.tbEncOutput.Text = string.Empty;
            FileData file = await CrossFilePicker.Current.PickFile();
            if (file != null)
            {
                this.encInput = file.GetStream();
                this.tbEncInput.Text = file.FilePath;
                // Output name is the picked file name with an "enc_" prefix, placed later under
                // the Encrypted folder, e.g. "a.txt" becomes "enc_a.txt".
                this.tbEncOutput.Text = "enc_" + file.FileName;
            }
        }

        private async void btnDecSelInput_Clicked(object sender, EventArgs e)
        {
            this.btnDecShare.IsEnabled = false;
            this.tbDecInput.Text = this.tbDecOutput.Text = string.Empty;
            FileData file = await CrossFilePicker.Current.PickFile();
            if (file != null)
            {
                this.decInput = file.GetStream();
                this.tbDecInput.Text = file.FilePath;
                this.tbDecOutput.Text = "dec_" + file.FileName;
            }
        }

        private void btnEncStart_Click(object sender, EventArgs e)
        {
            // All three checks must pass: a picked stream, a rooted output path and a non-blank
            // password; tbPsw is shared with decryption.
            if (this.encInput == null || !IsValidPath(System.IO.Path.Combine(this.encSubdir, this.tbEncOutput.Text), true) || string.IsNullOrWhiteSpace(this.tbPsw.Text))
            {
                this.DisplayAlert("Unable to start operation!", "Please make sure you" +
                                                                "\r\n" +
                                                                " - Selected a valid input file" +
                                                                "\r\n" +
                                                                " - Entered a valid output filename" +
                                                                "\r\n" +
                                                                " - Entered a password", "OK");
            }
            else
            {
                // Start stays disabled until the worker's completion handler re-enables it, which
                // prevents two runs writing the same file.
                this.btnEncStart.IsEnabled = false;
                this.EncryptFile(this.tbEncInput.Text, System.IO.Path.Combine(this.encSubdir, this.tbEncOutput.Text), this.tbPsw.Text);
            }
        }

        private void btnDecStart_Click(object sender, EventArgs e)
        {
            if (this.decInput == null || !IsValidPath(System.IO.Path.Combine(this.decSubdir, this.tbDecOutput.Text), true) || string.IsNullOrWhiteSpace(this.tbPsw.Text))
            {
                this.DisplayAlert("Unable to start operation!", "Please make sure you" +
                                                                "\r\n" +
                                                                " - Selected a valid input file" +
                                                                "\r\n" +
                                                                " - Entered a valid output filename" +
                                                                "\r\n" +
                                                                " - Entered a password", "OK");
            }
            else
            {
                this.btnDecStart.IsEnabled = false;
                this.DecryptFile(this.tbDecInput.Text, System.IO.Path.Combine(this.decSubdir, this.tbDecOutput.Text), this.tbPsw.Text);
            }
        }

        private async void btnEncShare_Click(object sender, EventArgs e)
        {
            var share = new ShareUI();
            // Shares whatever name is currently in the output box, combined with the Encrypted
            // folder.
            await share.ShareFile(System.IO.Path.Combine(this.encSubdir, this.tbEncOutput.Text), "Share encrypted file");
        }

        private async void btnDecShare_Click(object sender, EventArgs e)
        {
            var share = new ShareUI();
            await share.ShareFile(System.IO.Path.Combine(this.decSubdir, this.tbDecOutput.Text), "Share decrypted file");
        }

        /// <summary>
        /// With allowRelativePaths true the result is simply whether the path is rooted; e.g.
        /// "/x/Encrypted/enc_a.txt" passes, but if the storage root were empty,
        /// "Encrypted/enc_a.txt" would fail. GetFullPath throwing on a malformed path also yields
        /// false.
        /// </summary>
        private bool IsValidPath(string path, bool allowRelativePaths = false)
        {
            bool isValid = true;
            try
            {
                string fullPath = System.IO.Path.GetFullPath(path);
                if (allowRelativePaths)
                {
                    isValid = System.IO.Path.IsPathRooted(path);
                }
                else
                {
                    string root = System.IO.Path.GetPathRoot(path);
                    isValid = string.IsNullOrEmpty(root.Trim(new char[] { '\\', '/' })) == false;
                }
            }
            catch
            {
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Packs the three strings into one array in this order (source, output, password); the
        /// DoWork handler unpacks them by the same indexes.
        /// </summary>
        private void EncryptFile(string file, string encryptedFile, string password)
        {
            BackgroundWorker fileEncryptionWorker = new BackgroundWorker();
            fileEncryptionWorker.WorkerReportsProgress = true;
            fileEncryptionWorker.DoWork += fileEncryptionWorker_DoWork;
            fileEncryptionWorker.RunWorkerCompleted += fileEncryptionWorker_RunWorkerCompleted;
            fileEncryptionWorker.RunWorkerAsync(new string[] { file, encryptedFile, password });
            // The toast appears right after the worker is queued, not when it finishes.
            DependencyService.Get<IMessageService>().ShortAlert("Encrypting...");
        }

        /// <summary>
        /// Parameter order is (encrypted source, plain output, password) and the array keeps that
        /// order for fileDecryptionWorker_DoWork.
        /// </summary>
        private void DecryptFile(string encryptedFile, string file, string password)
        {
            BackgroundWorker fileDecryptionWorker = new BackgroundWorker();
            fileDecryptionWorker.WorkerReportsProgress = true;
            fileDecryptionWorker.DoWork += fileDecryptionWorker_DoWork;
            fileDecryptionWorker.RunWorkerCompleted += fileDecryptionWorker_RunWorkerCompleted;
            fileDecryptionWorker.RunWorkerAsync(new string[] { encryptedFile, file, password });
            DependencyService.Get<IMessageService>().ShortAlert("Decrypting...");
        }

        /// <summary>
        /// Returns an empty string on success and a message starting with "Failed" otherwise; the
        /// completion handler branches on that prefix.
        /// </summary>
        private void fileEncryptionWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string[] data = (string[])e.Argument;
            string file = data[0];
            string encryptedFile = data[1];
            string pw = data[2];
            string msg = "";
            bool success = false;
            try
            {
                AES256CBC_Hashed encryptor = new AES256CBC_Hashed();
                using (FileStream fs = File.Create(encryptedFile))
                {
                    // Rewinds first because an earlier run, or the picker, may have left the
                    // position at the end; a non-seekable stream throws here and counts as
                    // failure.
                    this.encInput.Seek(0, SeekOrigin.Begin);
                    this.encInput.CopyTo(fs);
                }
                // The copy at encryptedFile is encrypted in place, so the file name holds
                // plaintext until this call finishes.
                success = encryptor.EncryptFile(encryptedFile, pw);
            }
            catch (Exception ex) { msg = "Failed to encrypt '" + file + "'! Initial copy failed:\r\n" + ex.Message; }
            // Any failure, whether thrown or returned as false, removes the partial output so
            // Share never exposes it.
            if (!success)
            {
                msg = "Failed to encrypt '" + encryptedFile + "'!\r\n";
                try { File.Delete(encryptedFile); }
                catch { }
            }
            e.Result = msg;
        }

        private void fileEncryptionWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bool failed = false;
            // Shown before the result is checked, so it appears on failure too, followed by the
            // alert.
            DependencyService.Get<IMessageService>().ShortAlert("Encryption completed!");
            if (e.Result.ToString().StartsWith("Failed"))
            {
                this.DisplayAlert("Encryption failure", e.Result.ToString(), "OK");
                failed = true;
            }

            System.Console.WriteLine("[ENCRYPTION] " + e.Result.ToString());

            this.btnEncStart.IsEnabled = true;
            // Share is enabled only when the result did not start with "Failed".
            if (!failed) this.btnEncShare.IsEnabled = true;
        }

        private void fileDecryptionWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string[] data = (string[])e.Argument;
            string encryptedFile = data[0];
            string file = data[1];
            string pw = data[2];
            string msg = "";
            bool success = false;
            try
            {
                AES256CBC_Hashed encryptor = new AES256CBC_Hashed();
                // Same copy-then-transform scheme as encryption: the picked encrypted stream is
                // copied to the plain output path, then decrypted there.
                using (FileStream fs = File.Create(file))
                {
                    this.decInput.Seek(0, SeekOrigin.Begin);
                    this.decInput.CopyTo(fs);
                }
                success = encryptor.DecryptFile(file, pw);
            }
            catch (Exception ex) { msg = "Failed to decrypt '" + encryptedFile + "'! Initial copy failed:\r\n" + ex.Message; }
            if (!success)
            {
                // On failure the output copy, which still holds ciphertext or a partial result, is
                // deleted.
                msg = "Failed to decrypt '" + file + "'!\r\n";
                try { File.Delete(file); }
                catch { }
            }
            e.Result = msg;
        }

        private void fileDecryptionWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bool failed = false;
            DependencyService.Get<IMessageService>().ShortAlert("Decryption completed!");
            // Relies on the "Failed" prefix set in fileDecryptionWorker_DoWork; an empty result
            // means success.
            if (e.Result.ToString().StartsWith("Failed"))
            {
                this.DisplayAlert("Decryption failure", e.Result.ToString(), "OK");
                failed = true;
            }

            System.Console.WriteLine("[DECRYPTION] " + e.Result.ToString());

            this.btnDecStart.IsEnabled = true;
            if (!failed) this.btnDecShare.IsEnabled = true;
        }


        /// <summary>
        /// Forwards to a fresh AES256CBC_Hashed instance each call; the page keeps no cipher state
        /// between calls.
        /// </summary>
        public byte[] AES_Encrypt(byte[] bytesToBeEncrypted, byte[] passwordBytes)
        {
            return new AES256CBC_Hashed().AES_Encrypt(bytesToBeEncrypted, passwordBytes);
        }

        /// <summary>
        /// Same pattern as AES_Encrypt, passing the byte arrays straight through to the library.
        /// </summary>
        public byte[] AES_Decrypt(byte[] bytesToBeDecrypted, byte[] passwordBytes)
        {
            return new AES256CBC_Hashed().AES_Decrypt(bytesToBeDecrypted, passwordBytes);
        }
    }
}
