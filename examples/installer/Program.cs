using System.Collections;
using System.Configuration.Install;
using System.Linq;

/// <summary>
/// Does the installer's part for talvetor's CustomAction, as Windows Installer would: "commit" after the install,
/// "uninstall" after the removal, with the installer's parameters in the context. Mono's Installer.Commit and
/// Uninstall are empty, so the two handlers are called directly, as Mono's installutil does; its InstallContext
/// keeps the '/' of a key and lowercases the value, so the parameters are put into the context as they are given.
/// Usage: mono installer.exe commit|uninstall /assemblyPath=PATH [/autoupdate=true]
/// </summary>
class Program : talvetor.CustomAction
{
    static void Main(string[] aArgs)
    {
        Program oInstaller = new Program { Context = new InstallContext() };
        foreach (string sArg in aArgs.Skip(1))
        {
            string[] aParameter = sArg.TrimStart('/').Split(new[] { '=' }, 2);
            oInstaller.Context.Parameters[aParameter[0]] = aParameter[1];
        }
        if (aArgs[0] == "commit")
        {
            oInstaller.OnCommitted(new Hashtable());
        }
        else
        {
            oInstaller.OnAfterUninstall(new Hashtable());
        }
    }
}
