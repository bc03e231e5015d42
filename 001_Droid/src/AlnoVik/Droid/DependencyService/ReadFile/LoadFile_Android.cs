/*
 * Android side of ILoadFile: reads the whole file into memory and returns null instead of throwing
 * when it is missing or access is denied.
 */
using System;
using System.IO;
using AlnoVik.DependencyServices.ReadFile;
using AlnoVik.Droid.DependencyService.ReadFile;

[assembly: Xamarin.Forms.Dependency(typeof(LoadFile_Android))]

namespace AlnoVik.Droid.DependencyService.ReadFile
{
    public class LoadFile_Android : ILoadFile
    {
        public byte[] LoadFile(string filePath)
        {
            try
            {
                return File.ReadAllBytes(filePath);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // Other exceptions, such as a null or empty path, still reach the caller.
                return null;
            }
        }
    }
}
