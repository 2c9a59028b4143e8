/*
 * Measures a file or a folder tree on a thread-pool thread and reports one result through
 * OnSucceeded or OnError. The address is taken as a single file unless it ends in a slash or
 * backslash; otherwise it is a folder, scanned recursively with the mask. Process filters each
 * file by age, counts it, and, depending on the measure, adds its length or reads it through to
 * add the bytes read. Count, size and the read buffer live on the scanner instance. The stopwatch
 * starts just before scanning, and IsTimeOut checks it against the timeout to stop the walk and
 * the reads early.
 */
using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using API = Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.Files
{
  // Measurements
  public enum FilesMeasureType
  { 
    Count,              // Count of files
    TotalSize,          // Summary files length
    ReadSpeed,          // Summary read speed
  }

  public class FilesScanner : API.Scanner
  {
    private readonly FilesOptions options;
    /// <summary>
    /// Null until RunScan starts it, so IsTimeOut must not be called before then.
    /// </summary>
    private volatile Stopwatch stopwatch;

    private long count;
    private long size;
    private byte[] buffer;

    // Errors
    private const int FileOrFolderNotFoundError = 50002;
    private const int FilesNotFoundError = 50003;
    private const int InvalidFilePath = 50004;

    public FilesScanner(string address, FilesOptions options, API.ScanCompletedCallback callback, object userObject)
      : base(address, options, callback, userObject)
    {
      this.options = options;
    }

    public override void BeginScan()
    {
      try
      {
        ThreadPool.QueueUserWorkItem(RunScan);
      }
      catch (Exception ex)
      {
        OnError(API.Scanner.UnknownError, ex);
      }
    }
    
    private void RunScan(object threadObject)
    {
      try
      {
        if (String.IsNullOrEmpty(Address))
        {
          OnError(API.Scanner.EmptyAddressError, "");
          return;
        }
        // A trailing separator forces the folder branch even if a file of that name exists.
        if (Address[Address.Length -1] != '/' && Address[Address.Length -1] != '\\' && File.Exists(Address))
        {
          //File address
          stopwatch = Stopwatch.StartNew();
          Process(Address);
        }
        else if (Directory.Exists(Address))
        {
          //Folder address
          stopwatch = Stopwatch.StartNew();
          Scan(Address);
        }
        else
        {
          OnError(FileOrFolderNotFoundError, "");
          return;
        }
        //Completed
        switch (options.Measure)
        {
          case FilesMeasureType.TotalSize:
            if (IsTimeOut()) OnError(API.Scanner.TimeoutError, ""); 
            else OnSucceeded(size, String.Format("{0} bytes in {1} files.", size, count));
            break;
          case FilesMeasureType.ReadSpeed:
            if (count > 0)
            {
              // One ms is added so the division never divides by zero; for example, 5,000,000
              // bytes in 499+1 ms gives 10,000,000 bytes per second.
              long ms = stopwatch.ElapsedMilliseconds + 1;
              long bytesPerSecond = ( size *1000) / ms;
              // Reads stop at the timeout, so a run past the limit still reports the speed of the
              // bytes read so far instead of an error.
              if (ms <= options.TimeoutSec * 1000)
              {
                    OnSucceeded(bytesPerSecond, String.Format("{0} bytes read from {1} files in {2} ms.", size, count, ms));
              }
              else
              {
                    OnSucceeded(bytesPerSecond, String.Format("{0} bytes read from {1} files until timeout.", size, count));
              }
            }
            else if (IsTimeOut())
            {
              OnError(API.Scanner.TimeoutError, "");
            }
            else
            {
              OnError(FilesNotFoundError, "");
            }
            break;
          default:
            if (IsTimeOut()) OnError(API.Scanner.TimeoutError, ""); 
            else OnSucceeded(count, "");
            break;
        }
      }
      catch (Exception ex)
      {
        OnError(API.Scanner.UnknownError, ex);
      }
    }


    private void Scan(string path)
    {
      string mask = options.Mask;
      // An empty mask matches every file name.
      if (String.IsNullOrEmpty(mask)) mask = "*";
      var files = Directory.EnumerateFiles(path, mask);
      foreach (var fileInPath in files)
      {
        Process(fileInPath);
        // This return leaves only the current level; the check after the recursive call below then
        // stops each parent in turn.
        if (IsTimeOut()) return;   //Limit expired
      }

      var dirs = Directory.EnumerateDirectories(path);
      foreach (var dirInPath in dirs)
      {
        Scan(dirInPath);
        if (IsTimeOut()) return;   //Limit expired
      }
    }

    private void Process(string file)
    {
      if (options.NotOlderDays > 0)
      {
        DateTime now = DateTime.Now;
        DateTime date = new FileInfo(file).LastWriteTime;
        // Files last written more than NotOlderDays days ago are skipped and not counted; for
        // example, with 7, a file written 7.5 days ago is left out.
        if ((now - date).TotalDays > options.NotOlderDays) return;
      }

      count++;
      switch (options.Measure)
      {
        case FilesMeasureType.TotalSize:
          size += new FileInfo(file).Length;
          break;
        case FilesMeasureType.ReadSpeed:
          Read(file);
          break;
      }
    }

    private void Read(string file)
    {
      using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
      {
        do
        {
          // The 32 KB buffer is created once and reused for every file in the scan.
          if (buffer == null) buffer = new byte[32768];
          int result = fs.Read(buffer, 0, buffer.Length);
          // A read of zero bytes marks the end of the file.
          if (result <= 0) return;
          // The loop also ends at the timeout, leaving the file partly read but its bytes so far
          // counted.
          size += result;
        }
        while (!IsTimeOut()); //Limit expired
      }
    }

    private bool IsTimeOut()
    {
      // TimeoutSec is taken in seconds; for example, 30 gives a 30,000 ms limit.
      return stopwatch.ElapsedMilliseconds > options.TimeoutSec * 1000;
    }
  }
}
