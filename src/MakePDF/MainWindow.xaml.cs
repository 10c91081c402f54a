/*
 * Lets the user pick a source folder and an output folder, then, on a background thread, turns
 * each immediate subfolder of the source into one PDF named after it, with one page per .jpg in
 * that subfolder. A second thread reads the shared counter makeSum every 100 ms and pushes a
 * progress value to the bar through the dispatcher. When the folders are done it stops that
 * thread, reports any failed folder names and resets the bar. Chosen paths are stored with a
 * trailing backslash so file names can be appended directly.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Threading;
namespace MakePDF
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // The title ends with a stamp built from the last write time of the running assembly
            // file.
            this.Title = "图像合成工具  by:示例作者"+File.GetLastWriteTime(this.GetType().Assembly.Location).ToString("V:y.M.ddHH");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog paths = new FolderBrowserDialog();
            // Any result but Cancel counts as a choice, and the button's Tag decides which text
            // box receives the path.
            if (paths.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
            {
                System.Windows.Controls.Button bt = sender as System.Windows.Controls.Button;
                switch (bt.Tag as string)
                {
                    case "path1":
                        path1.Text = paths.SelectedPath.Trim() + "\\";
                        // Choosing the source also fills an empty output box, so by default the
                        // PDFs go next to the subfolders.
                        if(path2.Text.Length<1)
                            path2.Text = paths.SelectedPath.Trim() + "\\";
                        break;
                    case "path2":
                        path2.Text = paths.SelectedPath.Trim() + "\\";
                        break;
                    default:
                        break;
                }

            }
        }

        private void Button_MakePDF(object sender, RoutedEventArgs e)
        {
            if (!Directory.Exists(path1.Text))
            {
                System.Windows.MessageBox.Show("请选择图片目录");
                return;
            }
            // Only immediate subfolders are processed, so images lying directly in path1 are
            // ignored. The text values are read here on the UI thread, and the worker uses only
            // these captured copies.
            string[] imgPaths= Directory.GetDirectories(path1.Text);
            double makeSum = 0;
            string savePath = path2.Text;
            List<string> failed = new List<string>();
            Thread t = new Thread(new ThreadStart(() => 
            {
                Thread t1 = new Thread(new ThreadStart(()=>
                {
                    while (true)
                    {
                        Thread.Sleep(100);
                        PrbSetValue(makeSum/imgPaths.Length*100+9);
                    }
                }));
                t1.Start();
                foreach (var item in imgPaths)
                {
                    List<string> filePaths = new List<string>();
                    foreach (var itemIn in Directory.GetFiles(item, "*.jpg"))
                    {
                        filePaths.Add(itemIn);
                    }
                    // The PDF name is whatever follows the last backslash, so "D:\imgs\ch01" gives
                    // "ch01.pdf" inside savePath.
                    string saveFileName = item.Substring(item.LastIndexOf("\\") + 1);
                    Console.WriteLine(saveFileName);
                    // A failure only records the folder name, and the loop goes on with the next
                    // folder.
                    if (!PDF生成(savePath + saveFileName + ".pdf", filePaths))
                        failed.Add(saveFileName);
                    makeSum += 1;
                }
                t1.Abort();
                System.Windows.MessageBox.Show(failed.Count == 0 ? "合成完毕" : "以下目录合成失败：" + string.Join("、", failed));
                PrbSetValue(0);
            }));
            t.Start();
        }

        /// <summary>
        /// Returns false on any exception, including an empty list, because reading the first image
        /// then throws.
        /// </summary>
        public static bool PDF生成(string 输出路径, List<string> 图片路径)
        {
            try
            {
                float[] 画布大小 = new float[2];
                using (var fs首图 = new FileStream(图片路径[0], FileMode.Open))
                {
                    System.Drawing.Image 首图 = System.Drawing.Image.FromStream(fs首图);
                    int 宽 = 首图.Width;
                    int 高 = 首图.Height;
                    float 水平分辨率 = 首图.HorizontalResolution;
                    float 垂直分辨率 = 首图.VerticalResolution;
                    // The page size converts pixels to inches by dpi, then to mm, then to PDF
                    // points: 2480 px at 300 dpi gives about 209.97 mm, or about 595.2 pt.
                    画布大小[0] = (float)(宽 * 25.4 / 水平分辨率 * 2.83462677);
                    画布大小[1] = (float)(高 * 25.4 / 垂直分辨率 * 2.83462677);
                }
                // Zero margins let each image fill its page.
                Document 文档 = new Document(new iTextSharp.text.Rectangle(0, 0, 画布大小[0], 画布大小[1]), 0, 0, 0, 0);
                using (var fsPDFSavePath = new FileStream(输出路径, FileMode.Create))
                {
                    PdfWriter writer = PdfWriter.GetInstance(文档, fsPDFSavePath);
                    文档.Open();
                    for (int i = 0; i < 图片路径.Count; i++)
                    {
                        string imgPath = 图片路径[i];
                        using (var fs图片 = new FileStream(imgPath, FileMode.Open))
                        {
                            iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(fs图片);
                            // Every image is stretched to the page size of the first image,
                            // whatever its own proportions.
                            img.ScaleAbsolute(画布大小[0], 画布大小[1]);
                            文档.NewPage();
                            文档.Add(img);
                            fs图片.Close();
                        }
                    }
                    // Disposing the document closes it, which finishes the PDF before the file
                    // stream is closed.
                    文档.Dispose();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public void PrbSetValue(double value)
        {
            // BeginInvoke queues the update on the UI thread without blocking the calling worker
            // thread.
            prb.Dispatcher.BeginInvoke(new Action(() => { prb.Value = value; }));
        }
    }


}
