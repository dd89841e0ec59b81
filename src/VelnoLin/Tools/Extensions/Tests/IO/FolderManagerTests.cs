/*
 * Calls each of the three FolderManager methods with the folder name "MyApp" and checks that the
 * returned path exists afterwards, which confirms that each method creates its folder when
 * missing. The tests do not delete the folders they create.
 */
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using VelnoLin.Tools.Extensions.IO;

namespace VelnoLin.Tools.Extensions.Tests.IO;

[TestClass]
public class FolderManagerTests
{
    [DataTestMethod]
    [DataRow("MyApp")]
    public void GetLocalApplicationDataFolderTest(string folderName)
    {
        var localAppDataFolder = FolderManager.ProvideUserLocalApplicationDataFolder(folderName);
        Assert.IsTrue(Directory.Exists(localAppDataFolder));
    }

    [DataTestMethod]
    [DataRow("MyApp")]
    public void GetUserProfileFolderTest(string folderName)
    {
        var localAppDataFolder = FolderManager.ProvideUserProfileFolder(folderName);
        Assert.IsTrue(Directory.Exists(localAppDataFolder));
    }

    [DataTestMethod]
    [DataRow("MyApp")]
    public void GetUserTempFolderTest(string folderName)
    {
        // The expected folder is LocalApplicationData\Temp\MyApp, built under the local AppData
        // folder.
        var localAppDataFolder = FolderManager.ProvideUserTempFolder(folderName);
        Assert.IsTrue(Directory.Exists(localAppDataFolder));
    }
}
