// Stand-in for Xamarin.Plugin.FilePicker and the phone's file browser: the picked file's path is the next
// line of standard input; an empty line, or a path that is no file, cancels the pick.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker
{
    public class CrossFilePicker
    {
        public static CrossFilePicker Current { get; } = new CrossFilePicker();

        public Task<FileData> PickFile()
        {
            string path = Console.ReadLine();
            return Task.FromResult(File.Exists(path) ? new FileData(Path.GetFullPath(path)) : null);
        }
    }
}

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string filePath)
        {
            this.FilePath = filePath;
        }

        public string FilePath { get; }

        public string FileName => Path.GetFileName(this.FilePath);

        public Stream GetStream() => File.OpenRead(this.FilePath);
    }
}
