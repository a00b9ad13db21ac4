/*
 * Moves a fixed shortcut file from the folder in the first argument into the folder in the second,
 * creating that folder if needed; returns -1 on too few arguments or any exception, else 0.
 */
using System;
using System.IO;

namespace MoveShortcut {
	internal static class Program {
		[STAThread]
		static int Main(string[] args) {
			try {
				if(args == null || 2 > args.Length) {
					return -1;
				}

				var prePath = args[0];
				var aftPath = args[1];

				if(!Directory.Exists(aftPath)) {
					Directory.CreateDirectory(aftPath);
				}

				if(Directory.Exists(prePath) && Directory.Exists(aftPath)) {
					var prePoint = Path.Combine(prePath, "Digital MediaServer設定ツール.lnk");
					var aftPoint = Path.Combine(aftPath, "Digital MediaServer設定ツール.lnk");

					// File.Move throws when the destination exists, so an older copy is deleted
					// first.
					if(File.Exists(aftPoint)) {
						File.Delete(aftPoint);
					}

					File.Move(prePoint, aftPoint);
				}
			} catch {
				return -1;
			}

			return 0;
		}
	}
}
