/*
 * Opens a set of data-folder images in an external viewer program. It first copies the images into
 * a scratch folder under the user's Personal folder, then starts the viewer on the copy of the
 * chosen image. One Process object is reused for every launch, and openflg records whether a
 * viewer started here is considered open. The scratch folder is emptied on construction, on
 * ImgKill, and when the viewer exits.
 */
using ZalveLia.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace ZalveLia.Util
{
    public class ImageProcessHandler
    {
        private Process ps;
        private bool openflg;
        /// <summary>
        /// Resolves to the opentmp folder inside the Personal special folder and creates it when
        /// needed, so callers can copy into or list it straight away.
        /// </summary>
        private string openTmpPath
        {
            get
            {
                var path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                if (!File.Exists(path + @"\opentmp"))
                {
                    Directory.CreateDirectory(path + @"\opentmp");
                }
                return path + @"\opentmp";
            }
        }
        public ImageProcessHandler()
        {
            ps = new Process();
            openflg = false;
            Clear();
        }
        /// <summary>
        /// Deletes only the files directly inside the scratch folder; subfolders are left alone.
        /// </summary>
        private void Clear()
        {
            System.IO.DirectoryInfo info = new System.IO.DirectoryInfo(openTmpPath);
            foreach (var f in info.GetFiles())
                f.Delete();
        }
        public void ImgOpen(string img, List<string> imglist)
        {
            try
            {
                var dir = Settings.Default.dataPath;
                ps.StartInfo.FileName = Settings.Default.imgViewPath;
                if (File.Exists(ps.StartInfo.FileName))
                {
                    var tmpimg = "";
                    foreach (var im in imglist)
                    {
                        var conv = dir + "/" + im;
                        var into = openTmpPath + "\\" + im;
                        // The chosen image is matched against the data path joined with a forward
                        // slash, while the copy below reads the backslash form; if no entry
                        // matches, the viewer starts with an empty argument.
                        if (img == conv)
                        {
                            tmpimg = into;
                        }
                        conv = dir + "\\" + im;
                        File.Copy(conv, into, true);
                    }
                    ps.EnableRaisingEvents = true;
                    // Removing before adding keeps a single ImgClose handler on the reused Process
                    // across repeated opens.
                    ps.Exited -= new EventHandler(ImgClose);
                    ps.Exited += new EventHandler(ImgClose);
                    ps.StartInfo.Arguments = tmpimg;
                    ps.Start();
                    openflg = true;
                }
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("エラーが発生しました。", Resources.Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

        }
        /// <summary>
        /// Only acts while openflg is set; WaitForExit makes sure the viewer is gone before its
        /// copied files are deleted.
        /// </summary>
        public void ImgKill()
        {
            if (openflg)
            {
                ps.Kill();
                ps.WaitForExit();
                openflg = false;
                Clear();
            }
        }
        public void ImgClose(object sender, EventArgs e)
        {
            if (openflg)
            {
                Clear();
                openflg = false;
            }
        }

    }
}
