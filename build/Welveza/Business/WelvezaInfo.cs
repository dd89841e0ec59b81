using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using WELVEZA.Business.Interfaces;
using WELVEZA.Helper;

namespace WELVEZA.Business
{
  public class WelvezaInfo
  {
    #region Fields

    private readonly CmdLineParser _cmdLineParser;
    private readonly ILogger _logger;
    /// <summary>
    /// Stores the path to the config file directory.
    /// </summary>
    private string configFileDirectory;
    /// <summary>
    /// Stores the parent WND as passed by the command line.
    /// </summary>
    private string parentWnd;

    #endregion

    #region Constructor

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="loggerService">The logger service object which is used to access the logging functionality.</param>
    /// <param name="cmdLineParser">The command line parser object to interpret the command line arguments which were used to start WELVEZA.</param>
    public WelvezaInfo( ILoggerService loggerService, CmdLineParser cmdLineParser )
    {
      _cmdLineParser = cmdLineParser;
      _logger        = loggerService.GetLogger( GetType() );
      
      InitializePropertiesFromCmdLine();
      
      _logger.Info( "Directory for Welveza .ini files " + configFileDirectory + " " );
    }

    #endregion
    #region Properties

    /// <summary>
    /// Gets the path of config file directory.
    /// </summary>
    /// <value>
    /// The path of config file directory.
    /// </value>
    public string ConfigFileDirectory
    {
      get { return configFileDirectory; }
      private set {  configFileDirectory = value; }
    }

    /// <summary>
    /// Gets the path of the Welveza_in.ini file.
    /// </summary>
    /// <value>
    /// The path of the Welveza_in.ini file.
    /// </value>
    public string WelvezaInFilePath => Path.Combine( ConfigFileDirectory, "Welveza_in.ini" );
    
    /// <summary>
    /// Gets the path of the Welveza_out.ini file.
    /// </summary>
    /// <value>
    /// The path of the Welveza_out.ini file.
    /// </value>
    public string WelvezaOutFilePath => Path.Combine( ConfigFileDirectory, "Welveza_out.ini" );

    /// <summary>
    /// Gets the parent window.
    /// </summary>
    /// <value>
    /// The parent window.
    /// </value>
    public string ParentWnd
    {
      get { return parentWnd; }
      private set { parentWnd = value; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets the default path.
    /// </summary>
    private string GetDefaultPath()
    {
      // The folder is created on demand, so the default path always exists when returned; a custom
      // /datapath is not created.
      string path = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ), "Evvovik\\welveza" );

      if( !Directory.Exists( path ) )
      {
        Directory.CreateDirectory( path );
      }
      return path;
    }

    /// <summary>
    /// Initializes the properties from command line.
    /// </summary>
    public void InitializePropertiesFromCmdLine()
    {
      // Read command line args
      Dictionary<string, string> cmdLineArgs;
      // A saved command line in cmdline.bin takes precedence over the real one; any failure
      // reading it yields null and falls back to the process command line.
      string cmdLine = GetCommandLineArgsFromFile();
      if( cmdLine == null )
      {
        cmdLine = Environment.CommandLine;
      }
      
      cmdLineArgs = _cmdLineParser.GetCmdLineArguments( cmdLine );

      string dataPath = cmdLineArgs.ContainsKey( "/datapath" ) ? cmdLineArgs[ "/datapath" ] : string.Empty;
      ConfigFileDirectory = dataPath.IsNullOrEmpty() ? GetDefaultPath() : dataPath;

      // Variables are expanded after the default is chosen, so a /datapath such as %TEMP%\x
      // resolves here, while the default path is already absolute.
      ConfigFileDirectory = Environment.ExpandEnvironmentVariables( ConfigFileDirectory );
      // The trailing backslash is kept because callers may append file names to
      // ConfigFileDirectory directly, not only via Path.Combine.
      ConfigFileDirectory = ConfigFileDirectory.EnsurePostfixBackSlash();

      // Missing /parentwnd gives an empty string, never null.
      ParentWnd = cmdLineArgs.ContainsKey( "/parentwnd" ) ? cmdLineArgs[ "/parentwnd" ] : string.Empty;
    }
    
    /// <summary>
    /// Gets the command line arguments from file.
    /// </summary>
    private string GetCommandLineArgsFromFile()
    {
      try
      {
        // This folder differs only in case from the default path; on Windows both name the same
        // directory.
        string folderPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ), "Evvovik\\Welveza" );

        if( !Directory.Exists( folderPath ) )
          return null;

        string filePath = Path.Combine( folderPath, "cmdline.bin" );
        if( !File.Exists( filePath ) )
          return null;

        // The cast only succeeds for a serialized string; the binder rejects any other type, and
        // the resulting exception is logged and turns into null.
        return (string) ConvertByteArrayToObject( File.ReadAllBytes( filePath ) );
      }
      catch( Exception e )
      {
        _logger.Error( "An exception was caught in GetCommandLineArgsFromFile.", e );
        return null;
      }
    }

    /// <summary>
    /// Convert the byte array to an object using a BinaryFormatter.
    /// </summary>
    /// <param name="ba">The BA.</param>
    public static object ConvertByteArrayToObject( byte[] ba )
    {
      BinaryFormatter formatter = new BinaryFormatter();
      // The binder must be set before Deserialize so every type in the stream is checked against
      // System.String.
      formatter.Binder = new StringOnlyBinder();
      Stream           stream    = new MemoryStream( ba );
      return formatter.Deserialize( stream );
    }

    /// <summary>
    /// Restricts deserialization to strings.
    /// </summary>
    private sealed class StringOnlyBinder : SerializationBinder
    {
      public override Type BindToType( string assemblyName, string typeName )
      {
        if( typeName == typeof( string ).FullName )
        {
          return typeof( string );
        }
        // Throwing here aborts the whole deserialization, not just the offending object.
        throw new SerializationException( "Type " + typeName + " is not allowed." );
      }
    }
    #endregion
  }
}
