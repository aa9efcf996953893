/*
 * Command-line tool that hands the first character of its first argument to
 * ДисковыеУстройства.unmount, exiting 0 on success and 1 on any failure.
 */
using System;
using commonUtils;

namespace unmount
{
	public class Unmount
	{	
		[STAThread]
		static int Main(string[] args)
		{
			try 
			{
				if (args.Length < 1) 
				{
					throw new Exception("Не задан диск.");
				}
				// Only the first character is used, so "E:\" gives 'E'; an empty argument throws
				// here and also yields exit code 1.
				char disk = args[0][0];
				ДисковыеУстройства.unmount(disk);
			}
			catch (Exception) 
			{
				return 1;
			}
			return 0;
		}
	}
}
