/*
 * Platform services for shared code: sending email, writing a stream to a file, temp file paths,
 * the country code, native graphics, creating or deleting folders, and running an action once file
 * permissions exist.
 */
using System;
using System.IO;
using ralnoVel.Core.Model.Music;

namespace ralnoVel.Core.Interfaces
{
    public interface IPlatformService
    {
        bool TrySendEmail(string emailAddr, string title, string message);
        bool TryWriteToFile(Stream stream, string outputFullPath);
        string CreateTempFilePath(string folder);
        string GetCountryIso2Code();
        IGraphics NativeGraphics();
        void RunWhenHaveFilePermissions(Action a);
        void DeleteFolder(string path);
        void CreateFolder(string path);
    }
}
