using System;
using System.Reflection;
using System.IO;
using Gdk;

namespace LessonPlanGtk 
{
	public class FindOS
	{
		/// <summary>
		/// Any OS string not matching "linux", "unix" (as Mono reports Linux) or "macintosh" stays 0
		/// and is treated as the Windows case.
		/// </summary>
		int OS = 0;	//0 Dos 1 Linux 2 Mac

		public FindOS()
		{

		string OSName = System.Environment.OSVersion.ToString().ToLower();
		Console.WriteLine("OS:" + OSName);
		Console.WriteLine("UserName:" + System.Environment.UserName);
		Console.WriteLine("UserDomainName:" + System.Environment.UserDomainName);
		Console.WriteLine("CurrentDirectory:" + System.Environment.CurrentDirectory);
			
			
			//Which OS
			if(OSName.IndexOf("linux") !=-1 || OSName.IndexOf("unix") !=-1)
			{
				OS=1;
			}
			else if (OSName.IndexOf("macintosh") !=-1)
			{
				OS=2;
			}
		}
		public string FullFilename(string filename)
		{
			//Add the PathName + "\" to the application name.
			switch(OS)
			{
				case 0:
					return Directory.GetCurrentDirectory() +  "\\" +  filename;
				case 1:
					return Directory.GetCurrentDirectory() +  "/" +  filename;
				case 2:
					return Directory.GetCurrentDirectory() +  "/" +  filename;
				default:
					return "";
			
			}
		}
		public Gdk.Pixbuf PicStream(string filename)
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			String picfolder ="";
			switch(OS)
			{
				case 0 :
					// Only case 0 prefixes the resource name with "<assembly>.pics."; on other
					// systems the bare filename is used as the manifest resource name.
					picfolder = assembly.GetName().Name + ".pics." ;
					break;
				case 1:
					break;
				case 2:
					break;
			}
			return new Gdk.Pixbuf(assembly,picfolder+ filename);
		}
		
	}
}
