/*
 * Starts the Windows Forms application on an STA thread with visual styles on, running MainForm
 * until it closes.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using EvriRio.DAL;
using Kepyo;
using Em;
using Gl;
using Sx;
using Management.Runnables;

namespace Management
{
	internal static class MainClass
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
		}
	}
}
