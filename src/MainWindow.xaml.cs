/*
 * Runs the main window of a measuring tool. It reads framed samples from a serial device and plots
 * them live on a canvas. When acquisition stops, it saves the samples as CSV and replots them as
 * one whole record. Saved CSV files can be reopened and plotted the same way, with the vertical
 * scale fitted to the data. Static buffers and lists carry samples from the serial event handler
 * to the drawing code, and SerialDataAquiringFlag decides which buttons act. A batch script turns
 * a text file written during plotting into values F1 and F2, which go with the patient labels and
 * a canvas snapshot into a PDF report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;
using System.IO.Ports;
using System.Media;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using System.Windows.Threading;
//dll 引用命名空间
using MathWorks.MATLAB.NET.Arrays;
using iTextSharp.text;
using iTextSharp.text.pdf;
//命名空间
using Microsoft.Win32;


namespace MVF_Detector
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Fraction of the work-area width the window takes in SetSize; the height then follows
        /// from a 16:9 ratio.
        /// </summary>
        private const double windowScale = 0.7;//窗体尺寸,窗体的初始化大小,全屏浏览的情况下竖向大小会略小于屏幕的大小

        #region 数据地区格式
        /// <summary>
        /// Receive buffer for raw serial bytes. DataTempPointer counts the valid bytes at its
        /// front, and E_ReadAvailableData never reads past its 512 bytes, so any excess stays in
        /// the port until the next event.
        /// </summary>
        private static byte[] DataTemp = new byte[512];//从串口读取的数据最终落实点,所有来自串口的数据之后会进入这个缓冲区
        /// <summary>
        /// Dashed horizontal grid lines added by Draw_Grid(1), kept so that Draw_Grid(0) can take
        /// them off the canvas again.
        /// </summary>
        private static List<Line> GridDashLineStorage = new List<Line>();
        /// <summary>
        /// Vertical-axis labels currently on Osc_Canvas; Draw_Grid and the file branch of Draw_Osc
        /// remove these before adding six new ones.
        /// </summary>
        private static List<Label> LabelStorage = new List<Label>();
        /// <summary>
        /// Set when acquisition starts; FileOutput and DataTransfer build the file name and every
        /// record's time from it.
        /// </summary>
        private static DateTime startTimeStamp;
        private static SerialPort serialPort;
        /// <summary>
        /// Assigned nowhere in the code shown.
        /// </summary>
        private static int OscGridState = 0;
        private static int DataTempPointer = 0;
        /// <summary>
        /// Case 2 of SerialAquiringSwitch sets this to 4, case 4 sets it back to 1, and case 3 sets
        /// it to 3. OpenCommand only loads a file while it is 3.
        /// </summary>
        private static int SerialDataAquiringFlag = 3;//串口数据在被采集：1；数据采集完成：3；暂停采集：4
        /// <summary>
        /// Becomes true once TestTheSerial has found a port, so later starts reuse availablePort
        /// instead of scanning again.
        /// </summary>
        private static bool portFound = false;
        private static string availablePort = "";
        /// <summary>
        /// Loop condition for the polling in TestTheSerial; the one-shot timer's ElapsedFlagChanger
        /// clears it after 500 ms.
        /// </summary>
        private static bool availablePortSamplingFlag = true;
        /// <summary>
        /// Samples decoded from serial frames, already divided by 100. E_ReadAvailableData appends
        /// to it, and stopping moves its contents into DataFromFile.
        /// </summary>
        private static List<float> DataFromSerial = new List<float> { };
        /// <summary>
        /// The record that is plotted as a whole, exported and reported, filled either by
        /// OpenCommand or by the stop step of SerialAquiringSwitch.
        /// </summary>
        private static List<float> DataFromFile = new List<float> { };

        /// <summary>
        /// Logged-in user name, shown in the header and printed as the examinant in the PDF.
        /// </summary>
        private static string id;
        /// <summary>
        /// Path of the last PDF written by CreatePdfSetInfo, or an empty string if its save dialog
        /// was cancelled.
        /// </summary>
        private string PDFFilePath;
        /// <summary>
        /// F1, F2, err and warn are filled from TDresult.txt by the time-domain analysis; the PDF
        /// compares F1 and F2 against fixed limits.
        /// </summary>
        private double F1;
        private double F2;
        private int err;
        private int warn;
        #endregion

        #region 数据画图缩放控制

        /// <summary>
        /// Number of file samples skipped between drawn points, so that a long record gives about
        /// one segment per pixel of width.
        /// </summary>
        private static int dataShowStep = 1;
        /// <summary>
        /// Canvas size captured in the constructor; every x and y mapping in Draw_Grid and Draw_Osc
        /// scales to these values.
        /// </summary>
        private double totalWidth;
        private double totalHeight;
        /// <summary>
        /// Index of the last serial sample already joined by a line, so each live redraw adds only
        /// the new segments.
        /// </summary>
        private static int already_Drawed_Count = 0;
        /// <summary>
        /// Left margin applied to Osc_Canvas_GrandChild to scroll the live trace once it is wider
        /// than the canvas.
        /// </summary>
        private static Thickness canvas_offset = new Thickness(0, 0, 0, 0);
        private static double lastDrawnX = 0;
        /// <summary>
        /// One-second timer that refreshes the clock labels.
        /// </summary>
        private DispatcherTimer ShowTimer;
        #endregion
        /// <summary>
        /// Sizes the window to 70% of the work-area width at 16:9 and centres it. For example, a
        /// 1920×1040 work area gives 1344×756, with Left 288 and Top 142.
        /// </summary>
        private void SetSize()
        {
            double screenWidth = System.Windows.SystemParameters.WorkArea.Width;
            double screenHeight = System.Windows.SystemParameters.WorkArea.Height;
            Width = screenWidth * windowScale;
            Height = Width / 16 * 9;
            Top = (screenHeight - Height) / 2;
            Left = (screenWidth - Width) / 2;
        }
        /// <summary>
        /// Selects the drawing branch in Draw_Osc: a fitted whole-record plot or a fixed-scale,
        /// scrolling live plot.
        /// </summary>
        private enum DataSourse : byte
        {
            FromFile = 0,
            FromSerialPort = 1,
        }

        #region Deprecated Method
        private static void R(string s)
        {
            MessageBox.Show(s);
        }
        /// <summary>
        /// Line segments currently on Osc_Canvas_GrandChild. Every full redraw and every start or
        /// stop removes them from the canvas and empties this list.
        /// </summary>
        private List<Line> linesRecorder = new List<Line>();//每次刷新都清一次存储的线条，避免一次性读入过多数据。
        /// <summary>
        /// Grey brush shared by all dashed grid lines.
        /// </summary>
        private static SolidColorBrush solidColorBrushForGrid = new SolidColorBrush { Color = Color.FromArgb(255, 74, 79, 96) };
        #endregion
        #region API Import
        [System.Runtime.InteropServices.DllImport("pc.dll")]
        public static extern MWArray[] freqanalysis(MWCharArray pathname);
        #endregion

        /// <summary>
        /// The canvas size has to be read before Draw_Grid(1), because both the grid and the labels
        /// are placed from totalWidth and totalHeight. The stopped icon is shown first to match the
        /// initial flag value of 3.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            

            // Takes the name from the login window and shows it in the header area.
            id = LoginWin.GetUsername();
            Admin_Area.Content = id;

            State_Start.Visibility = Visibility.Collapsed;
            State_Pause.Visibility = Visibility.Collapsed;
            State_Halt.Visibility = Visibility.Visible;

            totalWidth = Osc_Canvas.Width;
            totalHeight = Osc_Canvas.Height;
            Draw_Grid(1);

            //实时间设定和获取
            ShowTime();
            // Shows the time once at once, then once a second through ShowCurTimer.
            ShowTimer = new System.Windows.Threading.DispatcherTimer();
            ShowTimer.Tick += new EventHandler(ShowCurTimer);
            ShowTimer.Interval = new TimeSpan(0, 0, 0, 1, 0);
            ShowTimer.Start();
            SetSize();
        }

        /// <summary>
        /// Shows exactly one of the three status icons for states 1, 2 and 3; any other value
        /// leaves all three hidden.
        /// </summary>
        private void StateIconController(int state)   //用做提示当前的状态 1是开始采集，2是暂停，3是停止
        {
            State_Start.Visibility = Visibility.Collapsed;
            State_Pause.Visibility = Visibility.Collapsed;
            State_Halt.Visibility = Visibility.Collapsed;

            switch (state)
            {
                case 1:
                    {
                        State_Start.Visibility = Visibility.Visible;
                        break;
                    }
                case 2:
                    {
                        State_Pause.Visibility = Visibility.Visible;
                        break;
                    }
                case 3:
                    {
                        State_Halt.Visibility = Visibility.Visible;
                        break;
                    }

            }

        }



        /// <summary>
        /// Always redraws the six vertical labels 100, 80, … 0. Then command 0 removes the stored
        /// dashed lines, command 1 adds six more, and command 2 changes nothing else.
        /// </summary>
        private void Draw_Grid(int command)
        {
            for (int j = 0; j < LabelStorage.Count(); j++)
                Osc_Canvas.Children.Remove(LabelStorage[j]);
            // Label i sits at i·H/5 − 15 so its text is centred on the grid line. With a 500-pixel
            // canvas, "60" (i = 2) is placed at 185. A left offset of −50 puts the labels outside
            // the plot area.
            for (int i = 0; i < 6; i++)          //先画出纵轴的刻度标签
            {
                Label newOscLabel = new Label
                {
                    Content = ((5 - i) * 20).ToString(),
                    Foreground = Brushes.White,
                    Height = 64,
                    Width = 50,
                    HorizontalContentAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top,
                };
                LabelStorage.Add(newOscLabel);
                Osc_Canvas.Children.Add(newOscLabel);
                Canvas.SetTop(newOscLabel, i * totalHeight / 5 - 15);
                Canvas.SetLeft(newOscLabel, -50);

            }

            //0：移除栅格线；1：画出栅格线
            switch (command)
            {
                case 0:
                    {
                        // Removes the lines from the canvas but leaves them in
                        // GridDashLineStorage, so a later call with 0 removes the same objects
                        // again.
                        int count = GridDashLineStorage.Count;
                        for (int i = 0; i < count; i++)
                        {
                            Osc_Canvas.Children.Remove(GridDashLineStorage[i]);
                        }
                        break;
                    }
                case 1:
                    {
                        // Six lines at y = k·H/5 for k = 0…5 cover the top edge, the bottom edge
                        // and four lines between them.
                        for (int lines = 0; lines < 6; lines++)
                        {
                            Line thisline = new Line();
                            GridDashLineStorage.Add(thisline);
                            Osc_Canvas.Children.Add(thisline);
                            {
                                thisline.X1 = 0;
                                thisline.X2 = Osc_Canvas.Width;
                                thisline.Y1 = lines * Osc_Canvas.Height / 5;
                                thisline.Y2 = lines * Osc_Canvas.Height / 5;
                                thisline.Stroke = solidColorBrushForGrid;
                                thisline.StrokeThickness = 1;
                                thisline.StrokeDashArray = new DoubleCollection { 2, 3 };
                                thisline.StrokeDashCap = PenLineCap.Triangle;
                                thisline.StrokeEndLineCap = PenLineCap.Square;
                                thisline.StrokeStartLineCap = PenLineCap.Round;
                            }
                        }
                        break;
                    }
                case 2:
                    {
                        break;
                    }
            }

        }

        //核心method：根据数据来绘制出正常的，可实时或者非实时的生成图形

        private void Draw_Osc(DataSourse sourse)
        {
            switch (sourse)
            {
                case DataSourse.FromFile:
                    {
                        // Finds the record's maximum, starting from 0, so negative values never
                        // raise the scale.
                        int wholeData = DataFromFile.Count();
                        float dataMaxVal = 0;
                        for (int i = 0; i < wholeData; i++)
                        {
                            if (DataFromFile[i] > dataMaxVal)
                                dataMaxVal = DataFromFile[i];
                        }
                        // Rounds the maximum up to the next multiple of ten, above an exact
                        // multiple too. 47.3 gives 50 with labels 50, 40 … 0, and 60 gives 70 with
                        // steps of 14. An empty record gives 10.
                        int max_val_adjust = ((int)dataMaxVal / 10 + 1) * 10;
                        for (int j = 0; j < LabelStorage.Count(); j++)
                            Osc_Canvas.Children.Remove(LabelStorage[j]);
                        #region drawGrid
                        for (int i = 0; i < 6; i++)          //按数据最大值重新画出纵轴的刻度标签
                        {
                            Label newOscLabel = new Label
                            {
                                Content = ((5 - i) * (max_val_adjust / 5)).ToString(),
                                Foreground = Brushes.LimeGreen,
                                Height = 64,
                                Width = 50,
                                HorizontalContentAlignment = HorizontalAlignment.Right,
                                VerticalAlignment = VerticalAlignment.Top,
                            };
                            LabelStorage.Add(newOscLabel);
                            Osc_Canvas.Children.Add(newOscLabel);
                            Canvas.SetTop(newOscLabel, i * totalHeight / 5 - 15);
                            Canvas.SetLeft(newOscLabel, -50);

                        }
                        #endregion
                        // Clears the previous trace before the new one is drawn.
                        foreach (Line thisLine in linesRecorder)
                        {
                            Osc_Canvas_GrandChild.Children.Remove(thisLine);
                        }
                        linesRecorder.Clear();

                        //Time_domain_Analysis写出数据
                        FileInfo f = new FileInfo(Directory.GetCurrentDirectory() + @"\lib\timedomain\TDInput.txt");
                        StreamWriter fout= f.CreateText();
                        for(int i = 0; i < wholeData; i++)
                        {
                            fout.WriteLine(DataFromFile[i]);
                        }
                        fout.Close();
                        Console.WriteLine(totalHeight);
                        // With 3000 samples on an 800-pixel canvas the step is 3000/800 + 1 = 4,
                        // so every fourth sample is joined to the next one drawn. Records shorter
                        // than the width give a step of 1.
                        dataShowStep = wholeData / Convert.ToInt32(totalWidth) + 1;
                        Console.WriteLine(dataShowStep);
                        // The bound i < wholeData − step keeps i + step inside the list; the last
                        // segment can end up to one step before the final sample.
                        for (int i = 0; i < (wholeData - dataShowStep); i = i + dataShowStep)
                        {
                            Line thisLine = new Line();
                            Osc_Canvas_GrandChild.Children.Add(thisLine);
                            thisLine.X1 = (float)i / wholeData * totalWidth;
                            thisLine.Y1 = totalHeight - DataFromFile[i] / max_val_adjust * totalHeight;
                            thisLine.X2 = (float)(dataShowStep + i) / wholeData * totalWidth;
                            thisLine.Y2 = totalHeight - DataFromFile[i + dataShowStep] / max_val_adjust * totalHeight;
                            thisLine.Stroke = Brushes.Red;
                            thisLine.StrokeThickness = 1.5;
                            linesRecorder.Add(thisLine);

                        }

                        break;
                    }
                //针对串口数据处理，这个没有什么调优的办法，量程是固定百分之百的！；
                case DataSourse.FromSerialPort:
                    {
                        // Works only when new samples have arrived since the last call. Each call
                        // joins consecutive samples from already_Drawed_Count to the last one.
                        if (already_Drawed_Count < DataFromSerial.Count()) //  画到现在的数据量比内存中已经记录的数据点要少，那么画线
                        {
                            // Live data uses a fixed 0–100 vertical range, unlike the fitted scale
                            // of the file branch.
                            float max_val_adjust = 100;
                            int i = already_Drawed_Count;
                            for (; i < DataFromSerial.Count()-1; i++)
                            {
                                Line thisLine = new Line();
                                Osc_Canvas_GrandChild.Children.Add(thisLine);
                                // 1500 samples span the canvas width; at the 50 samples per second
                                // used for the elapsed-time display, that is 30 seconds.
                                thisLine.X1 = ((double)i / 1500) * totalWidth;
                                lastDrawnX = thisLine.X1;
                                thisLine.Y1 = totalHeight - DataFromSerial[i] / max_val_adjust * totalHeight;


                                thisLine.X2 = ((double)(1 + i) / 1500) * totalWidth;
                                thisLine.Y2 = totalHeight - DataFromSerial[i + 1] / max_val_adjust * totalHeight;
                                thisLine.Stroke = Brushes.Pink;
                                thisLine.StrokeThickness = 1.5;
                                linesRecorder.Add(thisLine);
                            }

                            // The loop leaves i on the last sample, so the next call starts there
                            // and joins it to the first new sample.
                            already_Drawed_Count = i;
                            // Past 1500 samples the inner canvas shifts left by the overflow in
                            // pixels. On a 900-pixel canvas at 1800 samples, the margin is
                            // −300·900/1500 = −180, which keeps the newest point at the right
                            // edge.
                            if (already_Drawed_Count > 1500) {
                                canvas_offset.Left = -(already_Drawed_Count - 1500) / (1500.0 / totalWidth);
                                Osc_Canvas_GrandChild.Margin = canvas_offset;
                            }
                        }
                        break;
                    }
            }
        }

        #region 读取csv文件
        /// <summary>
        /// Returns a two-item list: "OK" or "NOT" first, then the chosen path. A cancelled dialog
        /// leaves an empty file name, which gives "NOT".
        /// </summary>
        private List<string> Get_File_Path()
        {
            OpenFileDialog openFileDlg = new OpenFileDialog
            {
                Filter = "逗号分隔符文件|*.csv"
            };
            openFileDlg.ShowDialog();
            string statement = openFileDlg.FileName.Length > 2 ? "OK" : "NOT";
            List<string> thisPath = new List<string> { };
            thisPath.Add(statement);
            thisPath.Add(openFileDlg.FileName);
            return thisPath;
        }
        #endregion
        #region 数据直接输出
        /// <summary>
        /// Writes DataFromFile to lib\ExportData_&lt;start time&gt;.csv. Four patient lines and a
        /// Datetime line come first, then one row per sample with its time stamp, its offset in ms
        /// and its value, at 20 ms steps.
        /// </summary>
        private void FileOutput()
        {
            string path = System.Environment.CurrentDirectory;
            StreamWriter thisWrite = new StreamWriter(new FileStream(path + @"\lib\ExportData_" + startTimeStamp.ToString("yyMMdd_HHmmss") + @".csv", FileMode.Create));
            int recNum = 0;
            thisWrite.WriteLine("Name:," + nameArea.Content.ToString());
            thisWrite.WriteLine("Gender:," + genderArea.Content.ToString());
            thisWrite.WriteLine("Age:," + ageArea.Content.ToString());
            thisWrite.WriteLine("Disease:," + diseaseArea.Content.ToString());
            thisWrite.WriteLine("Datetime:," + startTimeStamp.ToString("yyyyMMdd_HHmmss"));
            foreach (float thisRecord in DataFromFile)
            {
                // Sample n gets offset n·20 ms, so row 3 reads start+60 ms, then 60, then the
                // value. OpenCommand takes back the third field.
                thisWrite.WriteLine(startTimeStamp.AddMilliseconds(recNum * 20).ToString("yyyy/MM/dd HH:mm:ss:fff") + ',' + (recNum * 20) + ',' + thisRecord);
                recNum++;
            }
            thisWrite.Close();
        }
        #endregion

        #region MainWindow Header
        private void Exit_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
        private void Maximize_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
                WindowState = WindowState.Normal;
            else
                WindowState = WindowState.Maximized;
        }

        private void Minimize_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// Tracks the pointer while the title area drags the window, returning how far to move the
        /// window on each mouse move.
        /// </summary>
        class PointControl
        {
            Point mousePoint = new Point(0, 0); //初始化一个不会用到的坐标点
            bool OnWork = false;

            //初始化
            public void Init(Point a)
            {
                mousePoint = a;
                OnWork = true;
            }

            //更新
            public Vector Update(Point a)
            {
                // Positions are relative to the window. Once the window has moved by the vector,
                // the cursor sits at the old spot again, so the anchor is put back to where it was
                // after the vector is computed.
                Vector vector = a - mousePoint;
                mousePoint = a;
                //返回位移矢量
                if (OnWork)
                {
                    mousePoint -= vector;
                    return vector;
                }
                else
                    return new Vector(0, 0);
            }

            //停止
            public void Exit()
            {
                OnWork = false;
            }
        }
        readonly PointControl pointControl = new PointControl();//鼠标位移类
        /// <summary>
        /// Starts a drag from the pointer's position inside the window; the manual startup location
        /// lets later Left/Top changes take effect.
        /// </summary>
        private void TitleArea_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.WindowStartupLocation = WindowStartupLocation.Manual;//将WIndow的开始位置设为Manual
            pointControl.Init(e.GetPosition(this));
        }
        /// <summary>
        /// Moves the window only while the left button is held. Any move without it ends the drag,
        /// so the next press has to call Init again.
        /// </summary>
        private void TitleArea_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Vector vector = pointControl.Update(e.GetPosition(this));
                Left += vector.X;
                Top += vector.Y;
            }
            else
            {
                pointControl.Exit();
            }
        }
        #endregion
        /// <summary>
        /// Removes the dashed grid lines; the axis labels are redrawn with the default 0–100
        /// values.
        /// </summary>
        private void HomeButton(object sender, MouseButtonEventArgs e)//此为活动reset键
        {
            Draw_Grid(0);
        }
        private void OpenCommand(object sender, MouseButtonEventArgs e)
        {
            // Only runs when no acquisition is running or paused, so a loaded file cannot replace
            // data that is being recorded.
            if (SerialDataAquiringFlag == 3) {
                List<string> thisFile = Get_File_Path();
                if (thisFile[0] == "OK")
                {
                    StreamReader finput = null;
                    try
                    {
                        finput = new StreamReader(new FileStream(thisFile[1], FileMode.Open));
                        // The old record is cleared before parsing, so a file that fails part way
                        // leaves the samples read up to the error.
                        DataFromFile.Clear();
                        while (true)
                        {
                            string tempRecord = finput.ReadLine();
                            if (tempRecord == null) break;
                            // Header lines written by FileOutput are matched by their prefix.
                            // Skipping the prefix's length keeps the text after the comma.
                            if (tempRecord.Contains("Name:,")) nameArea.Content = String.Join("", tempRecord.Skip(6));
                            if (tempRecord.Contains("Gender:,")) genderArea.Content = String.Join("", tempRecord.Skip(8));
                            if (tempRecord.Contains("Age:,")) ageArea.Content = String.Join("", tempRecord.Skip(5));
                            if (tempRecord.Contains("Disease:,")) diseaseArea.Content = String.Join("", tempRecord.Skip(9));
                            // Data rows are told apart by a leading '2', which fits the four-digit
                            // year that FileOutput writes first. Their third comma field is parsed
                            // as the sample.
                            if (tempRecord.Length > 0 && tempRecord[0] == '2')
                            {
                                DataFromFile.Add(float.Parse(tempRecord.Split(',').ToList()[2]));
                            }
                        }
                        finput.Close();
                        new Dialog("Succeed");
                        Draw_Osc(DataSourse.FromFile);
                    }
                    catch
                    {
                        finput?.Close();
                        new Dialog("Some Error Occured During Loading File.");
                    }
                }

            }
            else
                new Dialog("Please open the existed file after diagnosing.");
        }

        //添加输出报告处理
        private void Report_Button(object sender,MouseButtonEventArgs e)
        {
            CreatePdfSetInfo();
            if (!string.IsNullOrEmpty(PDFFilePath))
                System.Diagnostics.Process.Start(PDFFilePath);
        }


        //串口数据处理
        public void E_ReadAvailableData(object sender, SerialDataReceivedEventArgs e)
        {
            int valueToRead = ((SerialPort)sender).BytesToRead;
            // Caps the read to the buffer's free space; bytes not read now stay in the port for a
            // later event.
            if (DataTempPointer + valueToRead > DataTemp.Length)
            {
                valueToRead = DataTemp.Length - DataTempPointer;
            }
            ((SerialPort)sender).Read(DataTemp, DataTempPointer, valueToRead);
            DataTempPointer += valueToRead;
            int WorkingPointer = 0;
            // A frame is the byte 80 followed by seven bytes. The loop only goes on while more
            // than eight bytes remain from WorkingPointer, so a full frame can always be taken.
            while (WorkingPointer < DataTempPointer - 8)
            {
                // A start byte whose seven bytes fail the checksum, or any other byte, moves the
                // scan on by one, so the parser finds the frame boundary again after lost or extra
                // bytes.
                if (DataTemp[WorkingPointer] == 80)
                {
                    List<int> sendingResult = SerialFrameParser(DataTemp.Skip(WorkingPointer + 1).Take(7).ToArray());
                    if (sendingResult[0] == 1)
                    {
                        WorkingPointer += 8;
                        // The 16-bit reading is divided by 100, so a raw 4321 is stored as 43.21.
                        float thisData = ((float)sendingResult[1]) / 100;
                        DataFromSerial.Add(thisData);
                        // Invoke runs the UI updates on the label's dispatcher and waits for them,
                        // so drawing sees the sample just added.
                        FlowNum.Dispatcher.Invoke(new Action(delegate
                        {
                            // The numeric readout changes once every 25 samples, not on every
                            // frame.
                            if (DataFromSerial.Count() % 25 == 0)
                                FlowNum.Content = string.Format("{0,3:F1}", thisData);
                            Draw_Osc(DataSourse.FromSerialPort);
                            // Elapsed time assumes 50 samples per second: 3100 samples give minute
                            // 1 and second 62 mod 60 = 2, shown as "01:02".
                            int minute = (DataFromSerial.Count() / 3000) % 60;
                            int second = (DataFromSerial.Count() / 50) % 60;
                            TimeSpanNum.Content = $"{minute.ToString().PadLeft(2, '0')}:{second.ToString().PadLeft(2, '0')}";
                        }));
                    }
                    else
                        WorkingPointer += 1;
                }
                else
                    WorkingPointer += 1;
            }

            // Copies the unscanned tail to the start. With DataTempPointer 20 and WorkingPointer
            // 16, bytes 16–19 move to 0–3 and the pointer becomes 4.
            for (int i = 0; i < DataTempPointer - WorkingPointer; i++)
            {
                if (i + WorkingPointer < DataTemp.Length)
                    DataTemp[i] = DataTemp[i + WorkingPointer];
            }
            DataTempPointer = DataTempPointer - WorkingPointer;
        }


        /// <summary>
        /// Decodes the seven bytes after a start byte: one byte, then three big-endian 16-bit
        /// words. Item 0 of the result is 1 if the first three values sum to the last one modulo
        /// 65536; item 1 is the reading.
        /// </summary>
        private static List<int> SerialFrameParser(byte[] v)
        {
            int check_speed = v[0];
            int measure_data = (v[1] << 8) + v[2];
            int network_data = (v[3] << 8) + v[4];
            int check_sum = (v[5] << 8) + v[6];
            int check_ok;
            // Example: bytes 1, 0x00, 0x64, 0x00, 0x02, 0x00, 0x67 give 1 + 100 + 2 = 103 = 0x67,
            // so the frame passes with reading 100.
            if ((check_speed + measure_data + network_data) % 65536 == check_sum % 65536)
                check_ok = 1;
            else
                check_ok = 0;
            List<int> result = new List<int> { };
            result.Add(check_ok);
            result.Add(measure_data);
            return result;
        }
        /// <summary>
        /// Timer callback that ends the polling loop in TestTheSerial.
        /// </summary>
        public static void ElapsedFlagChanger(object sender, System.Timers.ElapsedEventArgs e)
        {
            availablePortSamplingFlag = false;
        }
        /// <summary>
        /// Tries each port in turn at 19200 baud, 8 data bits, no parity, one stop bit. It reads up
        /// to 30 bytes for half a second, then checks the first frame found. The result is the last
        /// port with a valid frame, or "" when none has one.
        /// </summary>
        public static string TestTheSerial()
        {
            //试图打开上述每一个端口，并检查是否有可用数据，如果有，示意出一个端口可用，作为其他端口是否可用的佐证。
            string[] names = SerialPort.GetPortNames();
            string useablePort = "";
            foreach (string thisPort in names)
            {
                SerialPort sp = new SerialPort(thisPort, 19200, Parity.None, 8, StopBits.One);
                try
                {
                    // One-shot 500 ms timer; AutoReset false makes it clear
                    // availablePortSamplingFlag only once per port.
                    System.Timers.Timer tryToOpenPortTimer = new System.Timers.Timer();
                    tryToOpenPortTimer.AutoReset = false;
                    tryToOpenPortTimer.Interval = 500;
                    byte[] dataCatcher = new byte[32];
                    int TestingPointer = 0;
                    sp.Open();
                    tryToOpenPortTimer.Elapsed += new System.Timers.ElapsedEventHandler(ElapsedFlagChanger);
                    availablePortSamplingFlag = true;
                    tryToOpenPortTimer.Start();
                    // Polls without waiting until the timer fires, keeping the read within the
                    // first 30 bytes of the 32-byte buffer.
                    while (availablePortSamplingFlag)
                    {
                        if (sp.BytesToRead != 0)
                        {
                            int valueToRead = sp.BytesToRead;
                            if (TestingPointer + valueToRead > 30)
                            {
                                valueToRead = 30 - TestingPointer;
                            }
                            sp.Read(dataCatcher, TestingPointer, valueToRead);
                            TestingPointer += valueToRead;
                        }
                    }
                    sp.Close();
                    // offset starts above 7, so no bytes are copied until a 'P' is seen. After it
                    // the next seven bytes fill courierBag. A 'P' byte inside those seven starts
                    // the capture over.
                    int offset = 10;
                    byte[] courierBag = new byte[7];
                    foreach (byte thisByte in dataCatcher)
                    {
                        if (offset < 7)
                        {
                            courierBag[offset] = thisByte;
                            offset++;
                        }
                        if (offset == 7)
                        {
                            break;
                        }
                        if (thisByte == 'P')
                            offset = 0;
                    }
                    int check_speed = courierBag[0];
                    int measure_data = (courierBag[1] << 8) + courierBag[2];
                    int network_data = (courierBag[3] << 8) + courierBag[4];
                    int check_sum = (courierBag[5] << 8) + courierBag[6];
                    // Same checksum rule as SerialFrameParser; offset == 7 makes sure a full frame
                    // was really captured.
                    if (offset == 7 && (check_speed + measure_data + network_data) % 65536 == check_sum % 65536)
                        useablePort = thisPort;
                }
                catch { }
            }
            return useablePort;
        }
        /// <summary>
        /// Opens the port found earlier with the same settings, ignoring any open error; nothing
        /// happens until a port has been found.
        /// </summary>
        public static void OpenThePort()
        {
            if (portFound)
            {
                serialPort = new SerialPort(availablePort, 19200, Parity.None, 8, StopBits.One);
                try
                {
                    serialPort.Open();
                }
                catch { }
            }
        }
        /// <summary>
        /// State changes for acquisition: 1 starts (finding the device first if needed), 2 pauses,
        /// 3 stops and saves, 4 resumes. The button handlers only call a case from a state it
        /// accepts.
        /// </summary>
        public void SerialAquiringSwitch(int stateSwitch)
        {
            switch (stateSwitch)
            {
                case 1:
                    // A gender label still reading "Null" counts as missing patient info; the user
                    // is sent to the input form instead of starting.
                    if (genderArea.Content.ToString() != "Null")
                    {
                        try
                        {
                            if (!portFound)
                            {
                                new Dialog("Press OK to search device and connect.");
                                availablePort = TestTheSerial();
                                if (availablePort.Length != 0)
                                {
                                    serialPort = new SerialPort(availablePort, 19200, Parity.None, 8, StopBits.One);
                                    portFound = true;
                                }
                                else
                                {
                                    new Dialog("No Device Found. Please check the device connection or system configuration.");
                                }
                            }
                            if (portFound)
                            {
                                if (!serialPort.IsOpen)
                                    serialPort.Open();
                                // Drops bytes that came in before the start, so the first parse
                                // does not begin inside stale data.
                                serialPort.DiscardInBuffer();
                                // Subscribes the frame handler. Pause and stop unsubscribe it, so
                                // with the button guards only one subscription is active at a
                                // time.
                                serialPort.DataReceived += new SerialDataReceivedEventHandler(E_ReadAvailableData);
                                startTimeStamp = DateTime.Now;
                                StateIconController(1);

                                foreach (Line thisLine in linesRecorder)
                                {
                                    Osc_Canvas_GrandChild.Children.Remove(thisLine);
                                }
                                linesRecorder.Clear();
                                SerialDataAquiringFlag = 1;
                            }
                        }
                        catch { new Dialog("Some Error Occured, please check your system configuration."); }
                    }
                    else
                    {
                        new Dialog("Please Fill In The Patient Info First.");
                        InputButton_Click(null, null);
                    }
                    break;
                case 2:
                    // Removing a new delegate instance works because delegates compare equal by
                    // target and method.
                    serialPort.DataReceived -= new SerialDataReceivedEventHandler(E_ReadAvailableData);
                    SerialDataAquiringFlag = 4;
                    StateIconController(2);
                    break;
                case 3:
                    // Only unsubscribes when running; a paused session is already unsubscribed.
                    if (SerialDataAquiringFlag == 1)
                        serialPort.DataReceived -= new SerialDataReceivedEventHandler(E_ReadAvailableData);
                    SerialDataAquiringFlag = 3;
                    FlowNum.Dispatcher.Invoke(new Action(delegate
                    {
                        FlowNum.Content = "0.0";
                    }));

                    StateIconController(3);
                    foreach (Line thisLine in linesRecorder)
                    {
                        Osc_Canvas_GrandChild.Children.Remove(thisLine);
                    }
                    linesRecorder.Clear();
                    // Moves the live samples into DataFromFile so that export, the whole-record
                    // plot and the report all work on the finished recording.
                    DataFromFile.Clear();
                    for (int i = 0; i < DataFromSerial.Count(); i++)
                    {
                        DataFromFile.Add(DataFromSerial[i]);
                    }
                    DataFromSerial.Clear();

                    already_Drawed_Count = 0;
                    // Reported duration is 1 + count/50 seconds with integer division, so 260
                    // samples show 6 seconds.
                    new Dialog($"A data aquiring process has finished successfully! {DataFromFile.Count()} points aquired successfully within {1 + (DataFromFile.Count()) / 50} seconds.");
                    // Saves the CSV before the redraw, then resets the scroll margin so the
                    // whole-record plot starts at the left edge.
                    FileOutput();
                    canvas_offset.Left = 0;
                    Osc_Canvas_GrandChild.Margin = canvas_offset;
                    // Replotting from DataFromFile also rewrites TDInput.txt for the time-domain
                    // analysis.
                    Draw_Osc(DataSourse.FromFile);
                    FlowNum.Content = "0.0";
                    TimeSpanNum.Content = "0.00";

                    //准备进行时域分析所需要的txt文件
                    
                    DataTransfer();

                    break;
                case 4:
                    serialPort.DiscardInBuffer();
                    serialPort.DataReceived += new SerialDataReceivedEventHandler(E_ReadAvailableData);
                    SerialDataAquiringFlag = 1;
                    StateIconController(1);
                    break;
            }
        }
        /// <summary>
        /// Writes the same layout as FileOutput, with an added Doctor line, to a fixed path,
        /// ignoring any error. It then opens TDInput.txt in append mode and closes it, which
        /// creates the file if missing without changing its content.
        /// </summary>
        void DataTransfer()
        {
            try
            {
                StreamWriter finput1 = new StreamWriter(new FileStream(@"D:\a.bin", FileMode.Create));
                int recNum = 0;
                finput1.WriteLine("Name:," + nameArea.Content.ToString());
                finput1.WriteLine("Gender:," + genderArea.Content.ToString());
                finput1.WriteLine("Age:," + ageArea.Content.ToString());
                finput1.WriteLine("Disease:," + diseaseArea.Content.ToString());
                finput1.WriteLine("Doctor:," + Admin_Area.Content.ToString());
                finput1.WriteLine("Datetime:," + startTimeStamp.ToString("yyyyMMdd_HHmmss"));
                foreach (float thisRecord in DataFromFile)
                {
                    finput1.WriteLine(startTimeStamp.AddMilliseconds(recNum * 20).ToString("yyyy/MM/dd HH:mm:ss:fff") + ',' + (recNum * 20) + ',' + thisRecord);
                    recNum++;
                }
                finput1.Close();
            }
            catch { }

            StreamWriter finput2 = new StreamWriter(new FileStream(Directory.GetCurrentDirectory() + @"\lib\timedomain\TDInput.txt", FileMode.Append));
            finput2.Close();
        }
        /// <summary>
        /// Toggles between pause (flag 1 → 4) and resume (flag 4 → 1) and relabels the button to
        /// match; when stopped it does nothing.
        /// </summary>
        private void PauseButton_Click(object sender, RoutedEventArgs e)
        {
            if (SerialDataAquiringFlag == 1)
            {
                PauseButton.Content = "Resume";
                SerialAquiringSwitch(2);
            }
            else if (SerialDataAquiringFlag == 4)
            {
                SerialAquiringSwitch(4);
                PauseButton.Content = "Pause";
            }
        }

        /// <summary>
        /// Starts only from the stopped state, so a running or paused session cannot subscribe the
        /// handler twice.
        /// </summary>
        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            if (SerialDataAquiringFlag != 1 && SerialDataAquiringFlag != 4)
                SerialAquiringSwitch(1);
        }

        /// <summary>
        /// Stop works from running or paused; calling it while already stopped would save and
        /// replot again.
        /// </summary>
        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            if (SerialDataAquiringFlag != 3)
                SerialAquiringSwitch(3);
        }

        /// <summary>
        /// Creates the patient form object and copies its name, gender, age and disease into the
        /// header labels; the start check reads the gender label.
        /// </summary>
        private void InputButton_Click(object sender, RoutedEventArgs e)
        {
            GetPatientInfo thisPatient = new GetPatientInfo();
            nameArea.Content = thisPatient.name;
            genderArea.Content = thisPatient.gender;
            ageArea.Content = thisPatient.age;
            diseaseArea.Content = thisPatient.disease;

        }

        /// <summary>
        /// Deletes any old result, runs trigger.bat hidden and waits for it to exit, then reads
        /// TDresult.txt. Any lines up to the first blank line are the message, and after a "**"
        /// line come F1, F2, an error code and a warning code.
        /// </summary>
        private void Start_Time_domain_Analysis_Click(object sender, RoutedEventArgs e)
        {
            string pathname = Directory.GetCurrentDirectory();
            ProcessStartInfo timedomainStart = new ProcessStartInfo(pathname + @"\lib\timedomain\trigger.bat");
            timedomainStart.WindowStyle = ProcessWindowStyle.Hidden;
            // Deleting first means a leftover result from an earlier run cannot be taken for a new
            // one; a missing file after the script counts as failure.
            File.Delete(pathname + @"\lib\timedomain\TDresult.txt");
            Process.Start(timedomainStart).WaitForExit(); //调用trigger.bat文件，执行matlab脚本  

            //读取分析结果
            FileInfo tRead = new FileInfo(pathname + @"\lib\timedomain\TDresult.txt");
            if (!tRead.Exists)
            {
                new Dialog("Some Error Occured, please check your system configuration.");
                return;
            }
            using (StreamReader output = tRead.OpenText())
            {
                string info;
                string show = "";
                string err1 = "error:interval R edge unclear.";
                string err2 = "error:peak point unclear.";
                string err3 = "error:measuring stopped too early.";
                string warning = "warning:length of interval R too short!";
                while (!string.IsNullOrWhiteSpace(info = output.ReadLine()))
                {
                    show = show + info + "\n";
                }
                // Without the "**" marker the four values are not parsed, and F1, F2, err and warn
                // keep their values from any earlier run.
                if (output.ReadLine() == "**")
                {
                    F1 = Double.Parse(output.ReadLine());
                    F2 = Double.Parse(output.ReadLine());
                    err = Int32.Parse(output.ReadLine());
                    warn = Int32.Parse(output.ReadLine());
                }
                // The message text is shown only when both codes are 0. Error codes 1–3 each have
                // their own message, and warning 1 shows one more message.
                if (err == 0 && warn == 0)
                    new Dialog(show);
                else
                {
                    if (err == 1)
                        new Dialog(err1);
                    else if (err == 2)
                        new Dialog(err2);
                    else if (err == 3)
                        new Dialog(err3);
                }
                if (warn == 1)
                    new Dialog(warning);
            }
            //输出分析结果
            if (err == 0)
            {
                Text_F1.Text = "F1 = " + F1;
                Text_F2.Text = "F2 = " + F2;
            }
            else
            {
                Text_F1.Text = "NULL";
                Text_F2.Text = "NULL";
            }
        }
        private void Start_Frequency_domain_Analysis_Click(object sender, RoutedEventArgs e)
        {
        }



        /// <summary>
        /// Asks where to save, then builds an A4 report: header, patient line, F1/F2 with their
        /// flags, condition, canvas picture with drawn axes, advice, date and examinant.
        /// PDFFilePath ends up as the chosen path, or an empty string if cancelled.
        /// </summary>
        private void CreatePdfSetInfo() //全局的名单已输入完毕
        {

            String pdfPath = String.Empty;//这里是加入了一个用于输出到指定文件夹的命令段，用save as可以进行指定的地址输出
            SaveFileDialog PdfSfd = new SaveFileDialog();
            PdfSfd.FileName = "MVF Report_" + DateTime.Now.ToString("ddHHmm");
            PdfSfd.DefaultExt = ".pdf";
            PdfSfd.Filter = "Text documents (.pdf)|*.pdf";
            bool? result = PdfSfd.ShowDialog();
            if (result == true)
            {
                pdfPath = PdfSfd.FileName;


                //创建pdf函数开始
                //这一块是调用pdf相应的程序的，比较标准用此模板开始编写所需内容即可
                iTextSharp.text.Rectangle rect = new iTextSharp.text.Rectangle(iTextSharp.text.PageSize.A4);
                rect.BackgroundColor = new iTextSharp.text.BaseColor(255, 255, 255);//设置pdf输出的背景色
                //设置文档页面的大小的函数，参照说明自行编写
                iTextSharp.text.Document document = new iTextSharp.text.Document(rect, 36, 72, 108, 180);

                //开始搞一些基础设置
                PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(pdfPath, FileMode.Create));

                //文档属性 
                document.AddTitle("PDFInfo");
                document.AddSubject("Demo of PDFInfo");
                document.AddKeywords("Info, PDF, Demo");
                document.AddCreator("SetPdfInfoDemo");
                document.AddAuthor("MVF_Detector");


                document.Open();

                //标准字体
                iTextSharp.text.Font blackFont = new Font(Font.TIMES_ROMAN, 12, Font.ITALIC, BaseColor.Black);
                iTextSharp.text.Font blueFont = new Font(Font.COURIER, 12, Font.ITALIC, BaseColor.Blue);
                iTextSharp.text.Font bigblackFont = new Font(Font.HELVETICA, 18, Font.ITALIC, BaseColor.Black);
                iTextSharp.text.Font cyanFont = new Font(Font.HELVETICA, 12, Font.ITALIC, BaseColor.Cyan);

                //查看空行需要采用编码方式输出；
                iTextSharp.text.Chunk ChunkOfBlankLine = new Chunk(" " + "\n");

                Paragraph Title = new iTextSharp.text.Paragraph("MVF Detector", blueFont);
                Title.Alignment = Element.ALIGN_LEFT;
                document.Add(Title);

                Paragraph BigTitle = new iTextSharp.text.Paragraph("Report Sheet", bigblackFont);
                BigTitle.Alignment = Element.ALIGN_CENTER;
                document.Add(BigTitle);
                //设置标题格式完毕

                //添加分割线
                PdfContentByte cb = writer.DirectContent;
                cb.SetColorStroke(new CmykColor(1f, 0f, 0f, 0f));
                cb.SetLineWidth(2);//线的粗细
                document.Add(ChunkOfBlankLine);
                //添加分割线完毕


                Paragraph PatientInfo = new iTextSharp.text.Paragraph();
                PatientInfo.Add(new iTextSharp.text.Chunk("Name:" + nameArea.Content.ToString() + "              ", blackFont));
                Phrase phrase1 = new iTextSharp.text.Phrase("Gender:" + genderArea.Content.ToString()+"              ", blackFont);
                PatientInfo.Add(phrase1);
                PatientInfo.Add(new iTextSharp.text.Chunk("Age:" + ageArea.Content.ToString()+"              ", blackFont));
                iTextSharp.text.Chunk PatientDisease = new iTextSharp.text.Chunk("Disease:" + diseaseArea.Content.ToString(), blackFont);
                PatientInfo.Add(PatientDisease);
                PatientInfo.Alignment = Element.ALIGN_CENTER;
                document.Add(PatientInfo);




                //对于空白行使用代码输出
                document.Add(ChunkOfBlankLine);


                document.Add(new Paragraph("Diagnose Result：", cyanFont));
                string which = "-"; string whichL = "-";
                // A value below its limit (F1 < 2.6, F2 < 2.2) is marked "+"; otherwise "-" is
                // printed.
                if (F1 < 2.6) { which = "     +"; }
                if (F2 < 2.2) { whichL = "     +"; }
                document.Add(new Paragraph("F1=Qp1/Qr             " + Convert.ToString(F1) + which, blackFont));
                document.Add(new Paragraph("F2=Qh/Qr               " + Convert.ToString(F2) + whichL, blackFont));
                string condition = "";
                string advice = "";
                // F1 ≥ 2.6 gives the normal condition and routine advice, and F1 < 2.6 gives the
                // poor condition and hospital advice.
                if (F1 > 2.6 || F1 == 2.6)
                {
                    condition = "normal"; advice = "Please keep your microvascular circulation function checked periodically.";
                }
                if (F1 < 2.6)
                {
                    condition = "poor"; advice = "Please go to the hospital and make a further check.";
                }
                document.Add(new Paragraph("Microvascular Circulation Function is in " + condition + " condition.", blackFont));
                
                document.Add(ChunkOfBlankLine);
                document.Add(new Paragraph("Graph：", cyanFont));

                
                
                //加入原始数据的图
                ExportToPng(Directory.GetCurrentDirectory(), Osc_Canvas);


                iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(Directory.GetCurrentDirectory() + @"\exportcanvas.png");



                var p = new iTextSharp.text.Paragraph("\r\n                          30" + "27.0000024.0000021.0000018.0000015.0000012.0000009.0000006.0000003.0000000.00000" + "               O\r\n                    ");
                p.Alignment = Element.ALIGN_JUSTIFIED;
                img.Alignment = Element.ALIGN_BOTTOM;
                // Scales the picture to fit a 450-point width, then sets it to 70% horizontally
                // and 90% vertically.
                img.ScaleToFit(450f, 30000f);
                img.ScalePercent(70f, 90f);
                img.IndentationLeft = 7f;
                img.SpacingAfter = 7f;//设置读取的Image位置
                document.Add(img);
                document.Add(p);
                document.Add(ChunkOfBlankLine);
                document.Add(ChunkOfBlankLine);
                //纵轴画法
                cb.MoveTo(96, 313);
                cb.LineTo(96, 505);
                cb.Stroke();

                cb.MoveTo(96, 505);
                cb.LineTo(100, 500);
                cb.Stroke();
                //假装是个箭头

                cb.MoveTo(96, 505);
                cb.LineTo(92, 500);
                cb.Stroke();
                //横线画法

                cb.MoveTo(96, 313);
                cb.LineTo(528, 313);
                cb.Stroke();
                cb.MoveTo(528, 313);
                cb.LineTo(523, 317);
                cb.Stroke();
                //假装是个箭头

                cb.MoveTo(528, 313);
                cb.LineTo(523, 309);
                cb.Stroke();

                document.Add(new Paragraph("Advice：", cyanFont));

                document.Add(new Paragraph(advice, blackFont));

                document.Add(ChunkOfBlankLine);
                document.Add(ChunkOfBlankLine);
                document.Add(ChunkOfBlankLine);
                //添加空白行以方便对准打印机


                string reportDate = System.DateTime.Now.ToString("yyyy/MM/dd");
                Phrase phrase = new iTextSharp.text.Phrase("Report Date:" + reportDate + "                      ", blueFont);
                Phrase phrase2 = new iTextSharp.text.Phrase("Examinant:" + id, blueFont);

                Paragraph p_doc = new Paragraph();
                p_doc.Add(phrase);
                p_doc.Add(phrase2);
                p_doc.Alignment = Element.ALIGN_CENTER;
                document.Add(p_doc);

                // Closing the document finishes and writes the PDF to the stream opened for
                // pdfPath.
                document.Close();

            }
            PDFFilePath = pdfPath;
        }
        /// <summary>
        /// Renders the canvas at its own Width×Height at 96 DPI, so one pixel equals one unit, and
        /// saves it as PNG. Only a null path stops it; the file always goes to "exportcanvas.png"
        /// relative to the current directory.
        /// </summary>
        public void ExportToPng(string path, System.Windows.Controls.Canvas surface)
        {
            if (path == null) return;

            // Save current canvas transform
            var transform = surface.LayoutTransform;
            // reset current transform (in case it is scaled or rotated)
            surface.LayoutTransform = null;

            // Get the size of canvas
            var size = new System.Windows.Size(surface.Width, surface.Height);
            // Measure and arrange the surface
            // VERY IMPORTANT
            surface.Measure(size);
            // The layout pass at the unscaled size puts the canvas at the origin, so the bitmap
            // holds the whole canvas and not an offset part of it.
            surface.Arrange(new Rect(size));

            // Create a render bitmap and push the surface to it
            var renderBitmap = new RenderTargetBitmap(
                (int)size.Width,
                (int)size.Height,
                96d,
                96d,
                PixelFormats.Pbgra32);
            // Renders the canvas and its children, including the grid, labels and trace lines,
            // into the bitmap.
            renderBitmap.Render(surface);

            // Create a file stream for saving image
            using (var outStream = new FileStream("exportcanvas.png", FileMode.Create))
            {
                // Use png encoder for our data
                var encoder = new PngBitmapEncoder();
                // push the rendered bitmap to it
                encoder.Frames.Add(BitmapFrame.Create(renderBitmap));
                // save the data to the stream
                encoder.Save(outStream);
            }

            // Restore previously saved layout
            surface.LayoutTransform = transform;
        }
        /// <summary>
        /// Tick handler of the one-second timer.
        /// </summary>
        public void ShowCurTimer(object sender, EventArgs e)
        {
            ShowTime();
        }
        /// <summary>
        /// Shows the date and the time in two separate text blocks.
        /// </summary>
        private void ShowTime()
        {
            Current_Time1.Text = System.DateTime.Now.ToString("yyyy/MM/dd");
            Current_Time2.Text = System.DateTime.Now.ToString("HH:mm:ss");
        }
    }
}
