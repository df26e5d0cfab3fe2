/*
 * Runs a launcher window that fetches a remote version list and checks whether the installed game
 * is current. If it is not, the window downloads, verifies, unpacks and registers the package
 * before starting the game. Loaded calls InitPaths first, then starts the game, unpacks an already
 * downloaded zip on a background thread, or starts a download. The unzip thread and the download
 * callbacks only write shared fields: progress, speed, error result, and the decompressing and
 * loaded flags. A 10 ms DispatcherTimer reads those fields on the UI thread to draw the bar and
 * text images, write the completion marker and start the game. m_isCloseEnabled decides whether
 * the window may close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using GameLauncher.core;
using System.IO;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using System.Runtime;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using System.Windows.Threading;
using Newtonsoft.Json.Linq;
using System.Net;
using Newtonsoft.Json;
using System.Windows.Forms;
using System.Management;
using System.Drawing.Imaging;
using ICSharpCode.SharpZipLib.Tar;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace GameLauncher
{
	public partial class MainWindow : Window
	{
        /// <summary>
        /// Full pixel width of the progress bar foreground; Loaded sets it to 493, and the timer
        /// scales it by progress.
        /// </summary>
        private double m_fgFullWidth;
		private string m_workpath;
		private string m_curPath;
        private string m_markPath;
        private float m_fProgress;
		/// <summary>
		/// Latest value from the decompression progress callback; the timer divides it by 100 and
		/// caps it at 100 to get a percentage.
		/// </summary>
		private long m_zdProgress;
		/// <summary>
		/// Byte length of the downloaded zip, recorded just before decompression starts.
		/// </summary>
		private long m_zdtProgress;
        /// <summary>
        /// Already divided once by 1024 in __OnDLProgress; the timer divides it again for display.
        /// </summary>
        private int m_speed;
        /// <summary>
        /// Set last in __OnDLComplete, after unpacking and setup; the timer takes it as the signal
        /// to write the done marker and start the game.
        /// </summary>
        private bool m_mainZipLoaded = false;
        /// <summary>
        /// Chooses the timer's display: decompression percentage when true, download percentage and
        /// speed when false.
        /// </summary>
        private bool m_mainZipDecompressing = false;
        private DispatcherTimer m_showTimer;
        private Thread m_thread;
        /// <summary>
        /// Unix milliseconds when the current tip was chosen; 0 means no tip has been chosen yet,
        /// which makes the first tip random.
        /// </summary>
        private long timeStamp = 0;//开始时间
        /// <summary>
        /// Guards StartGame so the game process is launched at most once, whichever path reaches it
        /// first.
        /// </summary>
        private bool m_startGameMark = false;

        public bool CheckOpenGL()
        {
            return true;
        }

        //设置下载和解压地址
        private String m_remoteRoot = "https://qindata.example/release/norvefenWindows_package/";//模拟远程网盘根目录
        /// <summary>
        /// Relative name here; InitPaths prefixes m_remoteRoot in place, so InitPaths must run only
        /// once.
        /// </summary>
        private String m_remoteSetting = "versionInfo.json";//模拟远程网盘配置文件
        /// <summary>
        /// Stays empty until InitPaths has parsed the version list; Loaded treats empty as a failed
        /// setup.
        /// </summary>
        private String m_remoteMainZip = "";//远程网盘主压缩文件
        private String m_runtimePath = "D:/Qin/NorveFen/runtime/";//模拟客户端运行目录
        private String m_mainZipName = "";//客户端主压缩文件
        /// <summary>
        /// Relative until InitPaths prepends m_runtimePath.
        /// </summary>
        private String m_exePath = "slgGame.exe";//客户端启动地址
        /// <summary>
        /// Starts as a directory; InitPaths appends the package name, making it the full local zip
        /// path and the base of the '.done' marker name.
        /// </summary>
        private String m_savePath = "D:/Qin/NorveFen/runtime/";//客户端保存压缩文件目录
        /// <summary>
        /// Expected package hash from the newest version entry, compared by CheckFileMd5.
        /// </summary>
        private String md5 = "";
        /// <summary>
        /// Version string from the newest entry; isExists compares it with the executable's file
        /// version, and the uninstall registry entry displays it.
        /// </summary>
        private string version = "";
        /// <summary>
        /// When false, MainWindow_Closing cancels every close; StartDL clears it, and StartGame and
        /// the error paths set it again before closing.
        /// </summary>
        private Boolean m_isCloseEnabled = true;

        /// <summary>
        /// Download outcome as seen by the timer; only __OnDLComplete changes it, to NetError, and
        /// the timer closes the window on NetError or InternalError.
        /// </summary>
        private EDLResult eDL = EDLResult.Empty;

        //initialize URL path for statistics
        string m_httpurl = "http://203.0.113.25:8000/report_buried_point11?";
        
        //tips显示变量
        int tipsId = -1;//当前tips
        /// <summary>
        /// Tips shown in rotation; the timer keeps its index within the array length with a modulo.
        /// </summary>
        string[] m_tipsText = new string[] {
                                               "温馨提示：进入游戏后跟随新手引导可以熟悉游戏的基本功能，快速升级。",
                                               "温馨提示：随着游戏等级提升，会逐步开放武将、世族、村庄等新功能。",
                                               "温馨提示：武将招募是获得武将的主要途径。",
                                               "温馨提示：加入世族可以寻找志同道合的小伙伴一起攻城略地。",
                                               "温馨提示：游戏前期努力占领更高级的土地，可以获得更高的资源收益。",
                                               "温馨提示：升级兵营可以上阵更多武将，升级民居可以提高刀币产量。",
                                               "温馨提示：武将升级、升星和觉醒是提升武将强度的主要途径。",
                                               "温馨提示：培养武将和升级演武场是提升阵容强度的重要途径。",
                                               "温馨提示：游戏内有阵容和技能搭配的推荐，前期可以适当参考。",
                                               "温馨提示：七天登录和每日签到活动都可以免费获得大量资源。",
                                               "温馨提示：粮草、铁矿、石料、木材和刀币是游戏内的五种核心资源。",
                                               "温馨提示：完成新手任务和章节任务可以获得大量银元宝进行武将招募。",
                                               "温馨提示：使用预备兵和资源可直接完成征兵，无需等待。",
        };

        /// <summary>
        /// 构造函数
        /// </summary>
        public MainWindow()
		{
			this.InitializeComponent();
            if (!CheckOpenGL())
            {
                System.Windows.MessageBox.Show("获取显卡信息失败，请升级显卡驱动或者添加官方QQ群联系客服。（QQ群：123456789）");
                this.Close();
            }
            // Dragging with the left button anywhere on the window moves it.
            this.MouseLeftButtonDown += (o, e) => { this.DragMove(); };
            // All network and file work starts in the Loaded handler, not in the constructor.
            this.Loaded += this.MainWindow_Loaded;
            this.Closing += MainWindow_Closing;
        }


		/// <summary>
		/// 初始化路径
		/// </summary>
		private void InitPaths()
		{
            // Builds the full URL by prefixing the root; a second call would prefix it twice.
            m_remoteSetting = m_remoteRoot + m_remoteSetting;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_remoteSetting);
            request.Method = "GET";

            String content = "";
            try
            {
                // The whole body is read as text and must be a JSON array of VersionInfo objects.
                using (WebResponse response = request.GetResponse())
                {
                    using (StreamReader sr = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        content = sr.ReadToEnd();
                    }
                }
                request.GetResponse();
            }
            catch (WebException e)
            {
                // On network failure the window closes and the method returns before
                // m_remoteMainZip is set, so Loaded stops too.
                System.Windows.Forms.MessageBox.Show("网络连接失败，请稍后再试！");
                Window window = Window.GetWindow(this);
                m_isCloseEnabled = true;
                window.Close();
                return;
            }

            // Empty content also leaves m_remoteMainZip empty, which Loaded checks.
            if (String.IsNullOrEmpty(content)){
                System.Windows.Forms.MessageBox.Show("远程配置下载失败，请稍后再试！");
                return;
            }

            var versionInfoList = JsonConvert.DeserializeObject<List<VersionInfo>>(content);
            if (versionInfoList.Count == 0){
                System.Windows.Forms.MessageBox.Show("远程配置下载失败，请稍后再试！");
                return;
            }
            // The last array element counts as current; for entries [1.0, 1.1], the 1.1 entry is
            // used.
            var versionInfo = versionInfoList[versionInfoList.Count - 1];

            m_mainZipName = versionInfo.name;
            md5 = versionInfo.md5;
            version = versionInfo.version;
			m_remoteMainZip = m_remoteRoot + m_mainZipName;
			m_curPath = m_runtimePath;
            if (Directory.Exists(m_runtimePath) == false)
            {
                Directory.CreateDirectory(m_runtimePath);
            }

            if (Directory.Exists(m_savePath) == false)
            {
                Directory.CreateDirectory(m_savePath);
            }
            // From here the path fields are absolute: m_exePath is m_runtimePath plus
            // 'slgGame.exe', and m_savePath is the save directory plus the package name.
            m_exePath = m_runtimePath + m_exePath;
			m_savePath = m_savePath + m_mainZipName;
			m_markPath = m_savePath;
			m_workpath = m_runtimePath;
        }

        // 埋点统计
        void ReportStatistics(string step)
        {
            //get the machine uuid and set to be openid
            string uuid = string.Empty;
            // Reads the machine UUID through WMI; if several objects come back, the last one's
            // UUID is kept.
            using (ManagementObjectSearcher mcSearcher =
                new ManagementObjectSearcher("select * from Win32_ComputerSystemProduct"))
            {
                foreach (ManagementBaseObject mbObject in mcSearcher.Get())
                {
                    using (mbObject)
                    {
                        uuid = mbObject["UUID"].ToString();
                    }
                }
            }

            string openid = uuid;
            // Without a machine identifier nothing is reported.
            if (openid.Equals(""))
            {//未获取机器标识，不统计
                return;
            }

            string server_id = "0";
            string channel = "norvefenWindows";
            string privateKey = "YOUR_PRIVATE_KEY";

            //get the sign
            string rawStr = openid + step + server_id + channel + privateKey;
            // The sign is the MD5 of open_id, step, server_id, channel and the private key,
            // concatenated in that order and encoded with the system default code page.
            byte[] buffer = System.Text.Encoding.Default.GetBytes(rawStr);
            string md5str = MD5Utils.CreateMD5(buffer); // 加密后的字符串
            md5str = MD5Utils.FormatMD5(md5str); // md5值去"-"

            // Query values are appended unescaped; they are a UUID, step codes such as 100 and
            // fixed strings.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_httpurl + "open_id=" + openid + "&server_id="
                            + server_id + "&step=" + step + "&channel=" + channel + "&s_type="
                            + "0" + "&sys_type=" + "0" + "&sign=" + md5str);
            request.Method = "GET";

            try
            {
                // Only the request matters; the body is not read and the response is closed.
                using (WebResponse response = request.GetResponse())
                {
                    StreamReader sr = new System.IO.StreamReader(response.GetResponseStream());
                    sr.Close();
                    response.Close();
                }
            }
            catch (WebException e)
            {
                // HTTP error responses are closed to release the connection; failures that carry
                // no response are ignored.
                var res = (HttpWebResponse)e.Response;
                if (res != null)
                {
                    StreamReader sr = new System.IO.StreamReader(res.GetResponseStream());
                    sr.Close();
                    res.Close();
                }
            }
            request.Abort();
            return;
        }

        /// <summary>
        /// 检测是否已经存在
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        private bool isExists(String fileName, String version)
        {
            // Three checks must all pass: the executable exists, the '.done' marker written after
            // a finished unpack exists, and the version matches.
            if (File.Exists(fileName) == false)
            {
                return false;
            }
            if (File.Exists(m_savePath + ".done") == false)
            {
                return false;
            }
            //获取文件版本信息 
            System.Diagnostics.FileVersionInfo vi = System.Diagnostics.FileVersionInfo.GetVersionInfo(fileName);
            string fileLocalVersion = String.Format("{0}.{1}.{2}.{3}", vi.FileMajorPart, vi.FileMinorPart, vi.FileBuildPart, vi.FilePrivatePart);
            if (fileLocalVersion.Equals(version))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        private void StartDL()
        {
            DLHttpWebBreakPointHandler breakPointHandler = new DLHttpWebBreakPointHandler();
            // Starts the resumable download of the package to m_savePath with ID 0; progress and
            // completion come back through the two callbacks.
            breakPointHandler.DoWork(0, m_remoteMainZip, m_savePath, __OnDLProgress, __OnDLComplete);
            m_showTimer = new DispatcherTimer();
            m_showTimer.Tick += new EventHandler(OnTimeLoadData);
            // A 10 ms interval keeps the bar and tip images refreshing during the download.
            m_showTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            m_showTimer.Start();
            // Closing stays blocked until StartGame or an error path enables it again.
            m_isCloseEnabled = false;
        }
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
		{
			// Must come first: every later check relies on the absolute paths and md5 that it
			// sets.
			this.InitPaths();
            if (String.IsNullOrEmpty(m_remoteMainZip))
            {
                return;//远程配置获取失败
            }
            m_fgFullWidth = 493;
            this.bar_fg.Width = 0;
            m_fProgress = 0;
            // Reports step 100 on every load with a valid configuration.
            ReportStatistics("100");
            // If the install is already current, the launcher goes straight to the game.
            if (isExists(m_exePath, version))
            {
                StartGame();
            }
            else
            {
                // A complete, hash-verified zip from an earlier run is unpacked without
                // downloading; on a mismatch CheckFileMd5 deletes the file and a fresh download
                // starts.
                if (File.Exists(m_savePath) && CheckFileMd5(m_savePath))
                {
                    // Unpacking runs on a background thread so the timer can keep updating the UI,
                    // and IsBackground lets the process exit without waiting for it.
                    m_thread = new Thread(__OnUnzip);
                    m_thread.IsBackground = true;
                    m_thread.Start();
                    // Set here so the first timer tick already shows the decompression display.
                    m_mainZipDecompressing = true;
                    m_showTimer = new DispatcherTimer();
                    m_showTimer.Tick += new EventHandler(OnTimeLoadData);
                    m_showTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
                    m_showTimer.Start();
                }
                else
                {
                    StartDL();
                }
            }
		}

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (m_isCloseEnabled == false)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 定时刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimeLoadData(object sender, EventArgs e)
        {
            // 计算tips
            TimeSpan timeSpan = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Current Unix milliseconds, compared with timeStamp to rotate tips.
            long currentTime = Convert.ToInt64(timeSpan.TotalMilliseconds);

            // Every 5 seconds the tip advances by one; on the first tick timeStamp is 0, so a
            // random index from 0 to 11 is used instead. For example, 11 becomes 12, then 13 % 13
            // = 0.
            if (currentTime - timeStamp > 5000)
            {
                tipsId++;
                if (timeStamp == 0)
                {
                    Random random = new Random();
                    tipsId = random.Next(0, 12);
                }
                tipsId %= m_tipsText.Length;
                timeStamp = currentTime;
            }

            System.Drawing.Color fgcolor = System.Drawing.ColorTranslator.FromHtml("#935130");
            System.Drawing.Color clrBack = System.Drawing.ColorTranslator.FromHtml("#ffcc82");
            string text = m_tipsText[tipsId];
            // Re-rendered each tick: the first color argument is the fill (#ffcc82) and the second
            // is the 2-pixel outline (#935130).
            img_tip_3.Source = BitmapImageFromText(text, new System.Drawing.Font("Microsoft YaHei", 18f, System.Drawing.FontStyle.Bold), clrBack, fgcolor, 2);

            // m_isCloseEnabled is set before Close, or the Closing handler would cancel it.
            if(eDL == EDLResult.InternalError || eDL == EDLResult.NetError)
            {
                m_showTimer.Stop();
                System.Windows.Forms.MessageBox.Show("网络连接失败，请稍后再试！");
                Window window = Window.GetWindow(this);
                m_isCloseEnabled = true;
                window.Close();
                return;
            }

         
            
            // After unpacking and setup, the timer creates the '.done' marker beside the zip path,
            // which isExists checks on later launches, and starts the game.
            if (m_mainZipLoaded){
                FileStream file = File.Create(m_savePath + ".done");
                file.Close();
                m_showTimer.Stop();
                StartGame();
                return;
            }
            
            if (m_mainZipDecompressing){
                System.Drawing.Color fgcolor_ = System.Drawing.ColorTranslator.FromHtml("#383838");
                System.Drawing.Color colorFore_ = System.Drawing.ColorTranslator.FromHtml("#ffffff");

                // For example, m_zdProgress 4250 gives 42% and a bar width of 493 * 42 / 100 =
                // 207.06.
                int nValue_ = (int)System.Math.Min((m_zdProgress / 100), 100);
                this.bar_fg.Width = (m_fgFullWidth * nValue_ / 100);
                this.tips.Content = "正在解压资源中 " + nValue_ + "%，请勿退出";
                this.img_tip_2.Source = BitmapImageFromText("正在解压资源中 " + nValue_ + "%，请勿退出", new System.Drawing.Font("Microsoft YaHei", 10f, System.Drawing.FontStyle.Bold), colorFore_, fgcolor_, 3);

                // Keeps the aspect ratio by deriving the width from the height and the last
                // laid-out size; the left margin stays at 620.
                img_tip_2.Width = img_tip_2.Height * (img_tip_2.ActualWidth / img_tip_2.ActualHeight);
                img_tip_2.Margin = new Thickness(620, img_tip_2.Margin.Top, img_tip_2.Margin.Right, img_tip_2.Margin.Bottom);

            }
            else{
                System.Drawing.Color fgcolor_ = System.Drawing.ColorTranslator.FromHtml("#383838");
                System.Drawing.Color colorFore_ = System.Drawing.ColorTranslator.FromHtml("#ffffff");

                // Maps the 0 to 1 download fraction to a percentage and a bar width; 0.5 gives 50%
                // and 246.5 pixels.
                int nValue = (int)(m_fProgress * 100);
                this.bar_fg.Width = m_fgFullWidth * m_fProgress;
                // A callback speed of 3145728 becomes 3072 in m_speed and 3 here, because integer
                // division truncates.
                int nSpeed = m_speed / 1024;
                this.tips.Content = "正在加载资源中 " + nValue + "%," + nSpeed + "M/S";
                Console.WriteLine("OnTimeLoadData:"+ m_fProgress + ":" + m_fgFullWidth + "bfb:"+ nValue);
                this.img_tip_2.Source = BitmapImageFromText("正在加载资源中 " + nValue + "%," + nSpeed + "M/S", new System.Drawing.Font("Microsoft YaHei", 10f, System.Drawing.FontStyle.Bold), colorFore_, fgcolor_, 3);

                img_tip_2.Margin = new Thickness(620, img_tip_2.Margin.Top, img_tip_2.Margin.Right, img_tip_2.Margin.Bottom);
            }
        }

        /// <summary>
        /// 解压进度相关的回调辅助处理
        /// </summary>
        private void __OnZDProgress(long lProgress)
        {
            m_zdProgress = lProgress;
            
        }

        /// <summary>
        /// Only stores the values; the timer renders them.
        /// </summary>
        private void __OnDLProgress(int nID, long lTotalLen, float fProgress, int nSpeed)
        {
            Console.WriteLine("__OnDLProgress:" + nID + ":" + lTotalLen + ":" + fProgress + ":" + nSpeed);
            m_fProgress = fProgress;
            m_speed = nSpeed / 1024;
        }
        /// <summary>
        /// Shared by download completion and the background unzip thread; the unpack and setup run
        /// synchronously on whichever thread calls it.
        /// </summary>
        private void __OnDLComplete(int nID, EDLResult eResult)
        {
            if (eResult == EDLResult.Complete)
            {
                // A hash mismatch deletes the file and restarts the download.
                if (CheckFileMd5(m_savePath))
                {
                    // Switches the timer to the decompression display before the long unpack call.
                    m_mainZipDecompressing = true;
                    FileInfo info = new FileInfo(m_savePath);
                    m_zdtProgress = info.Length;
                    // Blocks until the package is extracted into the runtime directory, reporting
                    // progress through __OnZDProgress.
                    FileIOHelper.DecompressToDirectory(m_runtimePath, m_savePath, __OnZDProgress, true);
                    if (File.Exists(m_savePath))
                    {
                        // The zip is removed after extraction; the '.done' marker still uses its
                        // path as a name.
                        File.Delete(m_savePath);
                    }
                    CreateUninstaller();
                    CreateShortcutOnDesktop();
                    // Set last, so the timer starts the game only after extraction, the uninstall
                    // info and the shortcut are done.
                    m_mainZipLoaded = true;
                }
                else
                {
                    StartDL();
                }
            }
            else
            {
                // Every result other than Complete becomes NetError, which the timer handles.
                eDL = EDLResult.NetError;
            }
        }

        private void CreateUninstaller()
        {
            // Takes the agent and place from the launcher's file name: 'x_12_3.exe' and
            // 'x_12_3(1).exe' both give agent 12 and place 3. A name with fewer than three '_'
            // parts keeps 0 and 0.
            string[] agentArr = System.Windows.Forms.Application.ExecutablePath.Split('\\');
            string[] tempArr = agentArr[agentArr.Length - 1].Split('.')[0].Split('(')[0].Split('_');

            // agent_1_1.exe 
            string agent = "0";
            string place = "0";
            if (tempArr.Length > 2) { 
                agent = tempArr[1];
                place = tempArr[2];
            }
            try
            {
                // FileMode.Create replaces earlier content with 'agent_id=..,place_id=..' in
                // UTF-8; any failure while writing is ignored.
                FileStream cfsr = new FileStream(@"D:\Qin\NorveFen\runtime\norvefen.bin", FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                string str = "agent_id=" + agent + ",place_id=" + place;
                byte[] contents = System.Text.Encoding.UTF8.GetBytes(str);
                cfsr.Write(contents, 0, contents.Length);
                cfsr.Flush();
                cfsr.Close();
            }
            catch (Exception ex)
            {
                //ignore
            }

            CreateUninstallerRegistry();
        }

        private void CreateUninstallerRegistry()
        {
            // Runs on its own thread that nobody waits for; writing under HKEY_LOCAL_MACHINE needs
            // administrator rights.
            Thread threadUninstallerRegistry = new Thread(() => {
                RegistryKey localMachine = Microsoft.Win32.Registry.LocalMachine;
                RegistryKey uninstallKey = localMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", true);
                RegistryKey subKey = uninstallKey.CreateSubKey("QinNorveFen");
                subKey.SetValue("DisplayName", "大秦帝国之帝国烽烟", RegistryValueKind.String);
                subKey.SetValue("UninstallString", @"D:\Qin\NorveFen\runtime\uninstaller.exe uninstall", RegistryValueKind.String);//卸载对应文件执行路径
                subKey.SetValue("DisplayIcon", @"D:\Qin\NorveFen\runtime\uninstaller.exe", RegistryValueKind.String);//程序图标
                subKey.SetValue("DisplayVersion", version, RegistryValueKind.String);//显示版本号
                subKey.SetValue("Publisher", "Example Games Ltd.", RegistryValueKind.String);//发行商
                subKey.Close();
                localMachine.Close();
            });
            threadUninstallerRegistry.Start();
        }

        /// <summary>
        /// 在桌面创建快捷方式
        /// </summary>
        private void CreateShortcutOnDesktop()
        {

            // No shortcut is created if one with this name exists or if any desktop .lnk already
            // targets the game executable.
            string shortcutPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "大秦帝国之帝国烽烟.lnk");
            string exePath = @"D:\Qin\NorveFen\runtime\slgGame.exe";
            // 检测是否已经存在
            if (System.IO.File.Exists(shortcutPath))
            {
                return;
            }
            else
            {
                // COM shell object created by CLSID; its CreateShortcut opens an existing .lnk to
                // read it, or prepares a new one at the given path.
                dynamic shells = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
                string[] files = System.IO.Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "*.lnk");
                foreach (var item in files)
                {
                    // An exact string match with the fixed executable path.
                    var itemtargetPath = shells.CreateShortcut(item).TargetPath;
                    if (itemtargetPath == exePath)
                    {
                        return;
                    }
                }
                //创建快捷方式

                IWshRuntimeLibrary.WshShortcut shortcut = shells.CreateShortcut(shortcutPath);
                shortcut.TargetPath = exePath;
                shortcut.Arguments = "";
                shortcut.Description = "大秦帝国之帝国烽烟";
                shortcut.WorkingDirectory = @"D:\Qin\NorveFen\runtime";
                shortcut.IconLocation = exePath;
                // Style 1 opens the game in a normal window.
                shortcut.WindowStyle = 1;
                // Nothing is written to disk until Save.
                shortcut.Save();
            }
            
            
        }

		private void __OnUnzip()
		{
			// Passes Complete to the completion path as if a download had just finished, so the
			// hash is checked again before unpacking.
			__OnDLComplete(0, EDLResult.Complete);					
		}

		/// <summary>
		/// 启动游戏
		/// </summary>
		private void StartGame()
        {
            if (m_startGameMark)
            {
                return;
            }
                
            m_startGameMark = true;
            // Enabled before Close so MainWindow_Closing does not cancel it.
            m_isCloseEnabled = true;
            // If the executable is missing, nothing launches and the window stays open, though
            // both flags are already set.
            if (File.Exists(m_exePath))
            {
                // Step 101 is reported only when the executable exists, just before launch.
                ReportStatistics("101");

                Process process = new Process();
                process.StartInfo.FileName = m_exePath;
                process.StartInfo.UseShellExecute = true;
				process.StartInfo.WorkingDirectory = m_workpath;
				process.Start();
                // Blocks the UI thread for 2 seconds before the launcher closes.
                Thread.Sleep(2000);
                Close();
            }
        }

        /// <summary>
        /// 检查MD5
        /// </summary>
        /// <param name="filePath"></param>
        private Boolean CheckFileMd5(String filePath)
        {
            // The hash is trimmed and compared case-sensitively with md5; on a mismatch the file
            // is deleted so the next step downloads it afresh.
            String fileMd5 = MD5Utils.BuildFileMd5(filePath);
            if (fileMd5.Trim().Equals(md5) == false)
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                return false;
            }
            return true;
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.MessageBox.Show("确定要退出游戏吗？", "提示信息", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // Close still passes through MainWindow_Closing and is cancelled while
                // m_isCloseEnabled is false.
                Window window = Window.GetWindow(this);
                window.Close();
            }            
        }

        private static System.Windows.Media.Imaging.BitmapImage BitmapToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            using (var memory = new System.IO.MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                memory.Position = 0;

                System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapImage.BeginInit();
                // OnLoad decodes the whole stream during EndInit, so the image stays valid after
                // the MemoryStream is disposed.
                bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = memory;
                bitmapImage.EndInit();
                // Freezing makes the image read-only and usable from any thread.
                bitmapImage.Freeze();

                return bitmapImage;
            }
        }


        /// <summary>
        /// Draws the text once in clrBack, stamps that image at every offset from (0,0) to
        /// (blurAmount,blurAmount), then draws clrFore text at the centre offset. For example,
        /// blurAmount 2 gives 9 stamps, a canvas 2 pixels larger each way, and foreground text at
        /// (1,1). The caller disposes the result.
        /// </summary>
        private static System.Drawing.Bitmap ImageFromText(String strText, System.Drawing.Font fnt, System.Drawing.Color clrFore, System.Drawing.Color clrBack, int blurAmount = 5)
        { //blurAmount must be greater than or equal to 0.
            System.Drawing.Bitmap memoryImage = null;
            int alpha = 255;
            using (System.Drawing.Graphics gfx = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))//Gets a System.Drawing.Graphics for the entire screen.
            {
                // The size is truncated to whole pixels for the bitmap.
                System.Drawing.SizeF size = gfx.MeasureString(strText, fnt);//Determines the size of the text in pixels.
                using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap((int)size.Width, (int)size.Height))//Creates a System.Drawing.Bitmap to draw on.
                {
                    using (System.Drawing.Graphics memoryGraph = System.Drawing.Graphics.FromImage(bmp))//Gets a System.Drawing.Graphics for the image.
                    {
                        // Alpha is fixed at 255, so any transparency in clrBack is dropped.
                        using (System.Drawing.SolidBrush semiTransBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(alpha, clrBack.R, clrBack.G, clrBack.B)))
                        {
                            using (System.Drawing.SolidBrush solidColorBrush = new System.Drawing.SolidBrush(clrFore))
                            {
                                memoryGraph.SmoothingMode = SmoothingMode.HighQuality; //设置图形绘图目标的呈现质量。
                                memoryGraph.InterpolationMode = InterpolationMode.HighQualityBilinear; //混合Pixel偏移模式和插补模式
                                memoryGraph.TextRenderingHint = TextRenderingHint.AntiAliasGridFit; //则文本将使用消除了锯齿栅格拟合的显示图像。 此文本类似于用 ClearTypeGridFit 显示的文本

                                memoryGraph.DrawString(strText, fnt, semiTransBrush, 0, 0);//绘制背景色调
                                memoryImage = new System.Drawing.Bitmap(bmp.Width + blurAmount, bmp.Height + blurAmount);
                                using (System.Drawing.Graphics blurGraph = System.Drawing.Graphics.FromImage(memoryImage))
                                {
                                    blurGraph.SmoothingMode = SmoothingMode.HighQuality; //设置图形绘图目标的呈现质量。
                                    blurGraph.InterpolationMode = InterpolationMode.HighQualityBilinear; //混合Pixel偏移模式和插补模式
                                    blurGraph.TextRenderingHint = TextRenderingHint.AntiAliasGridFit; //则文本将使用消除了锯齿栅格拟合的显示图像。 
                                    for (int x = 0; x <= blurAmount; x++)
                                    {
                                        for (int y = 0; y <= blurAmount; y++)
                                        {
                                            blurGraph.DrawImageUnscaled(bmp, x, y);
                                        }
                                    }
                                    blurGraph.DrawString(strText, fnt, solidColorBrush, blurAmount / 2, blurAmount / 2);//Draws the outline text.
                                }
                            }
                        }
                    }
                }
            }
            return memoryImage;
        }

        /// <summary>
        /// The intermediate GDI+ bitmap is disposed after conversion, leaving only the frozen WPF
        /// image.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage BitmapImageFromText(String strText, System.Drawing.Font fnt, System.Drawing.Color clrFore, System.Drawing.Color clrBack, int blurAmount = 5)
        {
            using (System.Drawing.Bitmap bitmap = ImageFromText(strText, fnt, clrFore, clrBack, blurAmount))
            {
                return BitmapToBitmapImage(bitmap);
            }
        }
    }
}
