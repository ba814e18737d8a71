/*
 * Starts the program, with visual styles on, by running Form1 as its main window on a
 * single-threaded apartment thread.
 */
using System;
using System.Windows.Forms;
using WindowsFormsApplication1;

namespace pelteVik
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
