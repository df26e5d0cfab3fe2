// 替身（stand-in）：Windows Script Host Object Model（IWshRuntimeLibrary）是 Windows 的 COM 类型库，
// 在 Linux 上的 dotnet CLI 构建里拿不到。这里只声明 MainWindow.CreateShortcutOnDesktop 用到的成员，
// 没有任何实现；在 Windows 上用 Visual Studio 的 MSBuild 构建时，项目改为引用真实的类型库，不编译本文件。
namespace IWshRuntimeLibrary
{
    /// <summary>
    /// 快捷方式（.lnk）对象
    /// </summary>
    public interface WshShortcut
    {
        string TargetPath { get; set; }

        string Arguments { get; set; }

        string Description { get; set; }

        string WorkingDirectory { get; set; }

        string IconLocation { get; set; }

        int WindowStyle { get; set; }

        void Save();
    }
}
