/*
 * Renames .lnk shortcut files in the folder given as the second argument, from English to Japanese
 * names when the first argument is "JPN" and back otherwise. Shortcuts not present are skipped.
 * The exit code is 0 on success, and -1 for fewer than two arguments or any exception.
 */
using System;
using System.IO;
namespace Ixtevik.DTV_X.Model
{
	static class RenameShortcut
	{
		[STAThread]
		static int Main(string[] args)
		{
			try
			{
				if ((args==null) || (args.Length<2))
				{
					return -1;
				}
				System.String systemDrive = Environment.GetEnvironmentVariable("SystemDrive");
				string path_startmenu_program = args[1];
				//言語選択
				System.Collections.Generic.Dictionary<string, string> renameInfo = new System.Collections.Generic.Dictionary<string, string>();
				// Any value other than "JPN", including different casing, selects the
				// Japanese-to-English direction.
				if (args[0] == "JPN")
				{
					//日本語
					renameInfo.Add("StationTV X RecList", "StationTV X 録画番組一覧");
					renameInfo.Add("StationTV X EPG", "StationTV X 番組表");
					renameInfo.Add("StationTV X RsvList", "StationTV X 予約一覧");
					renameInfo.Add("RecordManageTool", "録画情報管理ツール");
					renameInfo.Add("StationTV X Manual", "StationTV X 取扱説明書");
				}
				else
				{
					//英語
					renameInfo.Add("StationTV X 録画番組一覧", "StationTV X RecList");
					renameInfo.Add("StationTV X 番組表", "StationTV X EPG");
					renameInfo.Add("StationTV X 予約一覧", "StationTV X RsvList");
					renameInfo.Add("録画情報管理ツール", "RecordManageTool");
					renameInfo.Add("StationTV X 取扱説明書", "StationTV X Manual");
				}
				//リネーム
				string srcFullName;
				string dstFullName;
				foreach (var pair in renameInfo)
				{
					// For example, with folder F and key "RecordManageTool", the source is
					// F\RecordManageTool.lnk.
					srcFullName = Path.Combine(path_startmenu_program, pair.Key) + ".lnk";
					dstFullName = Path.Combine(path_startmenu_program, pair.Value) + ".lnk";
					if (File.Exists(srcFullName))
					{
						// File.Move throws if the destination already exists, giving -1. Renames
						// made earlier in the loop stay in place.
						File.Move(srcFullName, dstFullName);
					}
				}
			}
			catch
			{
				return -1;
			}
			return 0;
		}
	}
}
