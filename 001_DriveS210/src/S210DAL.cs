/*
 * Creates S210 drive devices in a TIA Portal project from the settings in S210_Device_List.xlsx
 * under C:\Siemens Drive, and can download each drive and take it online. BeginCreatS210 is the
 * entry point. It makes sure the sheet exists, starts a TIA Portal instance without a user
 * interface, creates a new project or opens one, reads the sheet into s210Model, then calls
 * DeviceCreat once per drive. DeviceCreat works on the tiaProject field set earlier, so a project
 * must be created or opened first. Problems are reported through message boxes and LogHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Siemens.Engineering;
using Siemens.Engineering.HW;
using FC = Siemens.Engineering.MC.Drives;
using System.IO;
using System.Windows.Forms;
using Siemens.Engineering.HW.Features;
using Siemens.Engineering.Online;
using Siemens.Engineering.Download;
using System.Data;
using System.Data.OleDb;

namespace Drive_S210
{
    public class S210DAL
    {


        /// <summary>
        /// Set by ConnectTIA or BeginCreatS210. tiaProject is set by ConnectTIA, MyNewProject or
        /// OpenMyProject, and it is read by DeviceCreat and SaveROM.
        /// </summary>
        Siemens.Engineering.TiaPortal tiaPortal;
        Siemens.Engineering.Project tiaProject;

        /// <summary>
        /// Holds the device most recently made by DeviceCreat. Each new drive overwrites it.
        /// </summary>
        Siemens.Engineering.HW.Device s210Device;
        /// <summary>
        /// The project collection of the running instance. MyNewProject and OpenMyProject need it
        /// to be set first.
        /// </summary>
        ProjectComposition projects;

        LogHelper logHelper = new LogHelper();
        /// <summary>
        /// One model per S210DAL instance, reused for every drive and every call. Its Parameters
        /// list is only ever appended to, so rows read by an earlier BeginCreatS210 call stay in
        /// it.
        /// </summary>
        S210Model s210Model = new S210Model();

        string rootPath = @"C:\Siemens Drive";

        //连接已打开的TIA
        private bool ConnectTIA()
        {
            // Attaches only when exactly one TIA Portal process is running. With none, a message
            // is shown. With two or more, false is returned without a message. The first open
            // project, if any, becomes tiaProject. With no project open, tiaProject is left as it
            // was, but true is still returned.
            bool isok = false;
            IList<TiaPortalProcess> processes = TiaPortal.GetProcesses();
            switch (processes.Count)
            {
                case 1:
                    tiaPortal = processes[0].Attach();
                    if (tiaPortal.Projects.Count > 0)
                    {
                        tiaProject = tiaPortal.Projects[0];
                    }
                    isok = true;
                    break;
                case 0:
                    MessageBox.Show("未检测到TIA打开！");
                    break;
            }
            return isok;
        }

        //一键自动创建S210驱动
        //bool newProject  需要备份吗？（T--需要重新创建新的项目  F--调用现有的项目创建S210）
        public bool BeginCreatS210(bool newProject, string OpenProjectpath)
        {
            bool Result = false;
            string fileDir = System.Windows.Forms.Application.StartupPath;//当前目录
            // Copies the sheet template from the program folder when it is absent under rootPath.
            // This runs before the try, so if it throws, no TIA Portal instance has been started
            // yet.
            checkforFile(rootPath, fileDir);//判断是否已经有文件
            // Each call starts its own host instance, which ends with the call however it ends.
            try
            {
                if (newProject == true)
                {
                    // The new project always gets the same fixed name under rootPath. An existing
                    // folder with that name is therefore renamed first to a timestamp name made of
                    // year_month_day_hour_minute_second, without zero padding.
                    if (Directory.Exists(@"C:/Siemens Drive/01_S210_OneButton_Config_Commissioning"))
                    {
                        DateTime dtNow = DateTime.Now;
                        string nowMark = dtNow.Year.ToString() + "_" + dtNow.Month.ToString() + "_" + dtNow.Day.ToString() + "_" + dtNow.Hour.ToString() + "_" + dtNow.Minute.ToString() + "_" + dtNow.Second.ToString();
                        string newpath = @"C:/Siemens Drive/" + nowMark;
                        string oldpath = @"C:/Siemens Drive/01_S210_OneButton_Config_Commissioning";
                        Directory.Move(oldpath, newpath);
                        string str = "原项目: " + oldpath + " 已经备份至: " + newpath;
                        MessageBox.Show(str, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    }
                    //新建项目
                    tiaPortal = new TiaPortal(TiaPortalMode.WithoutUserInterface);
                    projects = tiaPortal.Projects;
                    MyNewProject(rootPath);
                    // MyNewProject clears tiaProject when creation fails, which is why a null
                    // value stops the run here.
                    if (tiaProject == null)
                    {
                        return Result;
                    }
                }
                if (newProject == false)
                {
                    tiaPortal = new TiaPortal(TiaPortalMode.WithoutUserInterface);
                    projects = tiaPortal.Projects;

                    if (OpenMyProject(OpenProjectpath) == true)
                    {

                    }
                    else
                    {
                        MessageBox.Show("没有打开任何项目，调试结束。", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return Result;
                    }

                }


                string path = rootPath + @"\S210_Device_List.xlsx";
                // The sheet must be named sheet1.
                DataTable dt = ReadAnySheetofExcel(path, "sheet1");
                // The list could not be read; ReadAnySheetofExcel has shown why.
                if (dt == null)
                {
                    return Result;
                }
                // Cells in column 2 are laid out as: row 0 name, row 1 drive count, row 2 first
                // IP, row 3 drive order number, row 4 version, row 5 motor order number, row 6
                // main telegram, row 7 torque telegram. The characters at index 15 and 17 of the
                // drive order number are replaced with x. A value shorter than 18 characters
                // throws and ends the call.
                s210Model.DriveOrderNo = dt.Rows[3][2].ToString();//x要修改
                s210Model.DriveOrderNo = s210Model.DriveOrderNo.Remove(15, 1);
                s210Model.DriveOrderNo = s210Model.DriveOrderNo.Insert(15, "x");
                s210Model.DriveOrderNo = s210Model.DriveOrderNo.Remove(17, 1);
                s210Model.DriveOrderNo = s210Model.DriveOrderNo.Insert(17, "x");
                s210Model.DriveVersions = dt.Rows[4][2].ToString();//V 要加上

                s210Model.MotorOrderNo = dt.Rows[5][2].ToString();
                // Indices 12, 14, 16 and 17 of the motor order number each become x, so this value
                // also needs at least 18 characters.
                s210Model.MotorOrderNo = s210Model.MotorOrderNo.Remove(12, 1);
                s210Model.MotorOrderNo = s210Model.MotorOrderNo.Insert(12, "x");
                s210Model.MotorOrderNo = s210Model.MotorOrderNo.Remove(14, 1);
                s210Model.MotorOrderNo = s210Model.MotorOrderNo.Insert(14, "x");
                s210Model.MotorOrderNo = s210Model.MotorOrderNo.Remove(16, 1);
                s210Model.MotorOrderNo = s210Model.MotorOrderNo.Insert(16, "x");
                s210Model.MotorOrderNo = s210Model.MotorOrderNo.Remove(17, 1);
                s210Model.MotorOrderNo = s210Model.MotorOrderNo.Insert(17, "x");

                s210Model.DriveName = dt.Rows[0][2].ToString();
                s210Model.DriveIP = dt.Rows[2][2].ToString();
                // A non-numeric main telegram throws FormatException. Only the exact text 750
                // selects the torque telegram. Anything else, including an empty cell, stores 0,
                // and no torque telegram is inserted.
                s210Model.MainTelegramNo = Convert.ToInt32(dt.Rows[6][2].ToString());
                if ((dt.Rows[7][2].ToString() == "750"))
                {
                    s210Model.TorqueTelegramNo = 750;
                }
                else
                    s210Model.TorqueTelegramNo = 0;

                // Row 8 must exist. A table with fewer than nine rows throws here.
                string d1 = dt.Rows[8][1].ToString();
                string d2 = dt.Rows[8][2].ToString();
                // Parameter rows start at row 8, with the parameter number in column 1 and its
                // value in column 2. Reading stops at the end of the table or at the first row
                // where either cell is empty, so rows after a gap are ignored.
                int P_Row_number = 8;
                bool IN_OR_NOT = true;

                do
                {
                    if (P_Row_number >= dt.Rows.Count)
                    {
                        IN_OR_NOT = false;
                        break;
                    }
                    string P_number = dt.Rows[P_Row_number][1].ToString();
                    string P_Value = dt.Rows[P_Row_number][2].ToString();

                    if ((P_number.Length > 0) && (P_Value.Length > 0))
                    {
                        Parameter d = new Parameter() { Number = P_number, Value = P_Value };
                        s210Model.Parameters.Add(d);
                        P_Row_number = P_Row_number + 1;

                    }
                    else
                    {
                        IN_OR_NOT = false;
                    }
                } while (IN_OR_NOT == true);


                CsNetWorkParam cs = new CsNetWorkParam();

                // The first qualifying adapter supplies the name used later to choose the PC
                // interface for download. If there is none, NetworkName keeps its earlier value
                // (null on first use), and DeviceCreat shows a cable message instead of
                // downloading.
                List<CsNetWorkParam.Network> NetWorkInfo = cs.GetNetworkInformation();
                if (NetWorkInfo.Count > 0) s210Model.NetworkName = NetWorkInfo[0].Name;

                if (dt.Rows[1][2].ToString() != "1")
                {
                    int DriveCount = Convert.ToInt32(dt.Rows[1][2].ToString());
                    int DriveNumber = 1;
                    do
                    {
                        s210Model.DriveName = dt.Rows[0][2].ToString() + "_" + DriveNumber.ToString();
                        // When one drive fails, the failure is logged and shown, and the loop goes
                        // on with the next drive.
                        try
                        {
                            DeviceCreat(s210Model);
                            logHelper.WriteLog(s210Model.DriveName + " 创建驱动成功！");
                            Result = true;
                        }
                        catch (Exception ex)
                        {

                            logHelper.WriteLog(ex.Message);
                            MessageBox.Show(ex.Message, "操作提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        // The IP advances even when creation threw, so addresses stay tied to the
                        // suffix number. Result is true when at least one drive was created.
                        s210Model.DriveIP = IPAdd(s210Model.DriveIP);
                        DriveNumber = DriveNumber + 1;

                    } while (DriveNumber < DriveCount + 1);
                }
                else
                {
                    try
                    {
                        DeviceCreat(s210Model);
                        logHelper.WriteLog(s210Model.DriveName + " 创建驱动成功！");
                        Result = true;
                    }
                    catch (Exception ex)
                    {

                        logHelper.WriteLog(ex.Message);
                        MessageBox.Show(ex.Message, "操作提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

                return Result;
            }
            finally
            {
                if (tiaPortal != null) tiaPortal.Dispose();
            }
        }
        //新建驱动
        private void DeviceCreat(S210Model s210Model)
        {

            // Builds the catalog string as OrderNumber:, then the edited drive order number, then
            // /V followed by the sheet's version text unchanged, then /S210.
            string ModuleOrderNo = "OrderNumber:" + s210Model.DriveOrderNo + "/V" + s210Model.DriveVersions + "/S210";
            string DeviceName = s210Model.DriveName;

            s210Device = tiaProject.Devices.CreateWithItem(ModuleOrderNo, DeviceName, null);
            // Removes the first sub-item of the new device's first item, then plugs the motor from
            // the sheet into that item as Motor_1.
            s210Device.DeviceItems[0].DeviceItems[0].Delete();
            ModuleOrderNo = "OrderNumber:" + s210Model.MotorOrderNo;
            s210Device.DeviceItems[0].PlugNew(ModuleOrderNo, "Motor_1", 0xffff);


            // Sets the drive's PN address. Failures inside are swallowed, so a rejected address
            // leaves the interface unchanged without any message.
            CreateDriveDeviceNetworkAttribute(s210Device, s210Model.DriveIP, "");


            // Telegrams are changed through the drive object reached from Items[0]. Parameters
            // below go through the drive object reached from DeviceItems[0].
            FC.DriveObject driveObject = s210Device.Items[0].GetService<FC.DriveObjectContainer>().DriveObjects[0];
            FC.TelegramComposition telegrams = driveObject.Telegrams;
            FC.Telegram telegram = telegrams.Find(FC.Enums.TelegramType.MainTelegram);
            // A main telegram of 105 leaves the telegram as created. Any other number from the
            // sheet is written to it.
            if (s210Model.MainTelegramNo != 105)
                telegram.TelegramNumber = s210Model.MainTelegramNo;   //修改驱动报文
            if (s210Model.TorqueTelegramNo == 750)
            {
                driveObject.Telegrams.InsertTorqueTelegram(s210Model.TorqueTelegramNo);     //修改轴的扭矩报文
            }

            FC.DriveObject driveObject1 = s210Device.DeviceItems[0].GetService<FC.DriveObjectContainer>().DriveObjects[0];//驱动的8601

            // Parameters are looked up by their number text. Numbers that are not found are
            // skipped without a message, and values are assigned as the raw sheet text.
            foreach (var s210Param in s210Model.Parameters)
            {
                FC.DriveParameter driveParameter = driveObject1.Parameters.Find(s210Param.Number);
                if (driveParameter != null)
                {
                    driveParameter.Value = s210Param.Value;
                }
            }


            // The download question is asked for each drive, so a multi-drive run shows it once
            // per drive.
            DialogResult result = MessageBox.Show("驱动创建完成，请确认是否下载到驱动？", "操作提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (result == DialogResult.Yes)
            {
                if (s210Model.NetworkName != null)
                {
                    // A failed download, or going online without reaching Online, ends without a
                    // message here. An exception from OnlineDriveDevice propagates to
                    // BeginCreatS210, which logs it and does not count that drive as created, even
                    // though the device exists in the project.
                    bool downloaded = DownloadDriveDevice(s210Device, s210Model.NetworkName);         //下载驱动
                    if (downloaded == true)
                    {
                        bool online = OnlineDriveDevice(s210Device);
                        if (online == true)
                        {
                            MessageBox.Show(s210Model.DriveName + "成功下载到指定的驱动器,请转到 TIA 的调试面板\n下执行【一键自动优化】功能", "操作提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
                else
                {
                    MessageBox.Show("网线未连接", "操作提示", MessageBoxButtons.OK, MessageBoxIcon.Error);

                }



            }
        }
        //IP地址加1
        private string IPAdd(string strIPAddress)
        {
            string[] IPAddress = strIPAddress.Split('.');
            int IP1 = int.Parse(IPAddress[0]);
            int IP2 = int.Parse(IPAddress[1]);
            int IP3 = int.Parse(IPAddress[2]);
            int IP4 = int.Parse(IPAddress[3]) + 1;

            string newIP = IP1.ToString() + "." + IP2.ToString() + "." + IP3.ToString() + "." + IP4.ToString();

            return newIP;
        }

        //RAM保存到ROM功能
        private void SaveROM()
        {

            // Works on the first item of the first device in tiaProject and needs an online
            // connection to it. The copy result is not checked.
            DeviceItem deviceitem = tiaProject.Devices[0].Items[0];
            FC.OnlineDriveObject onlineObject = deviceitem.GetService<FC.OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            var onlineFunc = onlineObject.GetService<FC.DFI.OnlineDriveFunctionInterface>();
            var driveFunc = onlineFunc.DriveDomainFunctions;
            var res = driveFunc.PerformRAMtoROMCopyAllDriveObject();
        }
        ///<summary>
        ///检测目录下有无配置文件，无则新建一个
        ///传入参数 进行的是根目录的判定
        ///</summary>
        private void checkforFile(string rtPath, string tpDir)//rtPath根目录，tpDir当前目录
        {
            // File.Copy does not overwrite, and it throws when the template is missing from the
            // program folder.
            if (!Directory.Exists(rtPath))//如果参数中的目录不存在
            {
                Directory.CreateDirectory(rtPath);//创建目录
                string filename = "S210_Device_List.xlsx";//文件名s

                string sourceFile = System.IO.Path.Combine(tpDir, filename);
                string destFile = System.IO.Path.Combine(rootPath, filename);

                File.Copy(sourceFile, destFile, false);
            }//文件名s
            else
            {
                // This literal path equals rootPath combined with the file name.
                if (!File.Exists(@"C:\Siemens Drive\S210_Device_List.xlsx"))
                {
                    string filename = "S210_Device_List.xlsx";//文件名s

                    string sourceFile = System.IO.Path.Combine(tpDir, filename);
                    string destFile = System.IO.Path.Combine(rtPath, filename);

                    File.Copy(sourceFile, destFile, false);
                }


            }
        }

    //创建新项目

    private void MyNewProject(string dirInfo)
        {
            // On failure a message is shown and tiaProject is cleared, so the caller stops.
            DirectoryInfo targetDir = new DirectoryInfo(dirInfo);
            try
            {
                // Creates the project folder under rootPath with a fixed project name.
                tiaProject = projects.Create(targetDir, "01_S210_OneButton_Config_Commissioning");

            }
            catch (System.Exception ex1)
            {
                tiaProject = null;
                MessageBox.Show("项目无法创建的原因：" + ex1.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }

        private bool OpenMyProject(string projectPath)
        {
            // A null or empty path returns false without a message, and the caller then shows its
            // own message.
            if ((!String.IsNullOrEmpty(projectPath)))
            {
                try
                {
                    tiaProject = projects.Open(new FileInfo(projectPath));
                    return true;
                }
                catch (System.Exception ex1)
                {
                    MessageBox.Show("项目无法打开的原因：" + ex1.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                    return false;
                }
            }
            else
            {
                return false;
            }

        }
        /// <summary>
        /// 读取excel文件，转换为DataTeble
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>excel文件数据</returns>
        private static DataTable ReadAnySheetofExcel(string filePath, string sheetName)
        {
            //建立连线到EXCEL档
            DataSet wb = null;
            OleDbConnection myConn = null;
            try
            {
                // Opens the workbook through the ACE OLE DB 12.0 provider, which must be
                // installed, and selects the whole named sheet. For example, sheet1 is read as
                // [sheet1$].
                string strCon = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filePath + ";Extended Properties=Excel 12.0";

                myConn = new OleDbConnection(strCon);
                myConn.Open();
                string strCom = "select * from [" + sheetName + "$]";
                OleDbDataAdapter adapter = new OleDbDataAdapter(strCom, myConn);
                wb = new DataSet();
                adapter.Fill(wb, sheetName);
                myConn.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("数据绑定 Excel 失败！失败原因：" + ex.Message, "提示信息", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                if (myConn != null) myConn.Close();
            }
            // The DataSet is still null when the connection fails, so null comes back and
            // BeginCreatS210 stops.
            return wb != null ? wb.Tables[sheetName] : null;
        }

        /// <summary>
        /// Sets the IP address of the drive device's network interface.
        /// </summary>
        /// <param name="device">The drive device.</param>
        /// <param name="IPAddress">The IP address to set.</param>
        /// <returns>Always returns null.</returns>
        private static Siemens.Engineering.HW.Subnet CreateDriveDeviceNetworkAttribute(Siemens.Engineering.HW.Device device, string IPAddress, string Subnet)
        {

            NetworkInterface networkInterface;
            DeviceItem item;

            // The PN interface sits at a different position for the device type System:Device.S210
            // than for other types. Index errors here are not caught and reach the caller.
            if (device.TypeIdentifier == "System:Device.S210") //S210-1
            {
                item = device.DeviceItems[1].DeviceItems[0];
            }
            else
            {
                item = device.DeviceItems[1].DeviceItems[1];
            }
            Siemens.Engineering.HW.Subnet s210Subnet = null;

            // get network interface
            try
            {
                networkInterface = item.GetService<NetworkInterface>();

            }
            catch (Exception)
            {
                return s210Subnet;
            }

            // set attribute
            try
            {
                // Only the first node of the interface gets the address.
                networkInterface.Nodes.First().SetAttribute("Address", IPAddress);

            }
            catch (Exception)
            {
                return s210Subnet;
            }
            return s210Subnet;
        }

        //将驱动配置下载
        bool DownloadDriveDevice(Siemens.Engineering.HW.Device device, string networkName)
        {
            // Returns true only when the download reports Success. A missing download provider
            // returns false without a message. The mode, PC interface and target lookups are
            // outside the try, so a network name that is not found raises an exception to the
            // caller.
            bool isok = false;
            // 获取驱动器的PN接口
            Siemens.Engineering.HW.DeviceItem DeviceTargetInterfaceConnection = device.Items[0].Items[0];

            // 获取 PLC 的下载提供程序 (DLL)
            Siemens.Engineering.Download.DownloadProvider downloadProvider =
                DeviceTargetInterfaceConnection.GetService<Siemens.Engineering.Download.DownloadProvider>();

            if (downloadProvider != null)
            {
                // 加载配置 (DLL)
                Siemens.Engineering.Connection.ConnectionConfiguration configuration;
                configuration = downloadProvider.Configuration;

                // 搜索PN/IE模式
                Siemens.Engineering.Connection.ConfigurationMode connectionMode;
                connectionMode = configuration.Modes.Find("PN/IE");

                // 连接PN/IE网线（网线连接的网卡）
                Siemens.Engineering.Connection.ConfigurationPcInterface connectionPcInterface;
                // networkName is the adapter description taken from CsNetWorkParam.
                connectionPcInterface = connectionMode.PcInterfaces.Find(networkName, 1);

                // 选择驱动器 PN 接口
                Siemens.Engineering.Connection.IConfiguration connectionInterface;
                // The first target interface found on that PC interface is taken.
                connectionInterface = connectionPcInterface.TargetInterfaces[0];

                // 下载配置

                // "Pre" event
                Siemens.Engineering.Download.DownloadConfigurationDelegate preDownload;
                preDownload = new Siemens.Engineering.Download.DownloadConfigurationDelegate(
                    PreDownload);

                // "Post" event
                Siemens.Engineering.Download.DownloadConfigurationDelegate postDownload;
                postDownload = new Siemens.Engineering.Download.DownloadConfigurationDelegate(
                    PostDownload);
                try
                {
                    Siemens.Engineering.Download.DownloadResult downloadResult;
                    // Downloads software only. PreDownload and PostDownload receive each download
                    // configuration before and after the transfer.
                    downloadResult = downloadProvider.Download(
                        connectionInterface,
                        preDownload,
                        postDownload,
                        Siemens.Engineering.Download.DownloadOptions.Software);

                    if (downloadResult.State == Siemens.Engineering.Download.DownloadResultState.Success)
                    {
                        isok = true;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("检查配置订货号与实际是否相符" + "\r" + "\r" + ex.Message, "下载出错", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }


            }
            else
            {

            }

            return isok;
        }


        //下载驱动
        private static void PreDownload(
    Siemens.Engineering.Download.Configurations.DownloadConfiguration configuration)
        {
            System.Console.WriteLine(configuration.Message);

            // Accept the option "Start drive change over"
            Siemens.Engineering.Download.Configurations.StartDriveDownloadCheckConfiguration start;
            // Only the start-drive check is ticked. Other configurations are written to the
            // console and left as they are.
            start = configuration as Siemens.Engineering.Download.Configurations.StartDriveDownloadCheckConfiguration;

            if (start != null)
            {
                start.Checked = true;
            }
        }

        private static void PostDownload(
            Siemens.Engineering.Download.Configurations.DownloadConfiguration configuration)
        {
            // Post-download messages are only written to the console.
            System.Console.WriteLine(configuration.Message);
        }

        //在线
        static bool OnlineDriveDevice(Siemens.Engineering.HW.Device device)
        {
            // Returns true only when GoOnline returns Online. Exceptions are rethrown, so they
            // pass through DeviceCreat to BeginCreatS210.
            bool isok = false;
            try
            {
                //从设备项目树中返回接口
                Siemens.Engineering.HW.DeviceItem deviceTargetInterfaceConnection;
                deviceTargetInterfaceConnection = device.Items[0].Items[0];

                // 获取在线地址提供程序
                Siemens.Engineering.Online.OnlineProvider onlineProvider;
                onlineProvider = deviceTargetInterfaceConnection.GetService<Siemens.Engineering.Online.OnlineProvider>();

                // 执行在线
                Siemens.Engineering.Online.OnlineState onlineState;
                onlineState = onlineProvider.GoOnline();
                if (onlineState == Siemens.Engineering.Online.OnlineState.Online)
                {
                    isok = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return isok;
        }


    }
}
