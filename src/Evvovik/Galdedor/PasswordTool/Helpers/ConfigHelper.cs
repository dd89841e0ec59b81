/*
 * Joins the application's base directory with the media share config file name to give its full
 * path.
 */
using System;
using System.IO;
using Evvovik.Galdedor.PasswordTool.Extensions;

namespace Evvovik.Galdedor.PasswordTool.Helpers
{
  public abstract class ConfigHelper
  {
    public static string GetMediaShareConfigFilePath() => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StaticResources.MediaShareConfigFileName);
  }
}
