/*
 * Builds file paths from command-line arguments by joining segments collected in a shared list.
 * Each public path property starts the list over, from either the log path argument or the folder
 * of the data argument, then appends a timestamp folder or a per-cpr file name. Because the
 * segment list is one field, the chaining methods and properties change the same state and must
 * not be interleaved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dk.Zentevia.Tax.Common;

namespace Dk.Zentevia.Tax.SAPro
{
  internal class PathBuilder : IPathBuilder
  {
    private readonly ICommandlineArgs _args;
    private readonly List<string> _pathSegments;

    public PathBuilder(ICommandlineArgs args)
    {
      _args = args ?? throw new ArgumentNullException(nameof(args));
      _pathSegments = new List<string>();
    }

    /// <summary>
    /// The timestamp is captured when the object is created, so repeated reads of
    /// TaxPayerFolderPath give the same folder unless WithTimeStamp(DateTime) replaces it.
    /// </summary>
    private DateTime _start = DateTime.Now;

    private string Cpr => _args["cpr"];

    public string TaxPayerFolderPath
    {
      get
      {
        FromLogFolderPath()
          .WithTimeStamp()
          ;
        // With logpath "C:\logs" this yields "C:\logs\yyyyMMdd-HHmmss", using the captured start
        // time.
        return string.Join(Path.DirectorySeparatorChar.ToString(), _pathSegments) ?? "";
      }
    }

    public string ResolveFilePathFor(string fileName)
    {
      return $"{TaxPayerFolderPath}{Path.DirectorySeparatorChar}{fileName}";
    }

    public string JumpToFeltFilePath => _args[Const.ParamResponseFilePath];

    public string FeltDataFilePath
    {
      get
      {
        // The data argument is a file path; only its directory is kept, and "<cpr>_FeltData.xml"
        // is appended to it.
        FromDataFolderPath();
        var fileName = Cpr + "_FeltData.xml";
        _pathSegments.Add(fileName);
        return string.Join(Path.DirectorySeparatorChar.ToString(), _pathSegments) ?? "";
      }
    }

    public PathBuilder FromLogFolderPath()
    {
      // Clearing first discards segments left over from any earlier path, so each path starts
      // fresh.
      _pathSegments.Clear();
      _pathSegments.Add(_args["logpath"]);
      return this;
    }

    public PathBuilder FromDataFolderPath()
    {
      var path = Path.GetDirectoryName(_args["data"]);
      _pathSegments.Clear();
      _pathSegments.Add(path);
      return this;
    }

    public PathBuilder WithTimeStamp(DateTime dateTime)
    {
      _start = dateTime;
      return WithTimeStamp();
    }

    public PathBuilder WithTimeStamp()
    {
      var dateTime = $"{_start:yyyyMMdd-HHmmss}";
      _pathSegments.Add(dateTime);
      return this;
    }
  }
}
