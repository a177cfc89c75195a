using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine and the stand-ins keep static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// One run of the example: builds its scene as the program does, with fresh PlayerPrefs, records
	/// every line the stand-ins print, and takes the example's commands.
	/// </summary>
	public sealed class Session : IDisposable
	{
		public readonly List<string> Lines = new List<string>();
		public readonly string PrefsFile;

		public Session(string scene, string option = null)
		{
			StandIns.StandIn.StopAll();
			Host.Reset();
			PrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
			Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", PrefsFile);
			Host.Output = Lines.Add;
			Example.Scenes.Build(scene, option);
			Host.Step();
		}

		/// <summary>Runs the example's commands, one a line.</summary>
		public void Do(params string[] commands)
		{
			foreach (string command in commands)
				Example.Program.Run(command);
		}

		public IList<string> Gui { get { return Host.GuiControls; } }

		public bool Shows(string text)
		{
			return Gui.Any(control => control.Contains(text));
		}

		/// <summary>The lines printed since the mark (a count of Lines) that hold the text.</summary>
		public List<string> Printed(string text, int mark = 0)
		{
			return Lines.Skip(mark).Where(line => line.Contains(text)).ToList();
		}

		public void Dispose()
		{
			StandIns.StandIn.StopAll();
			Host.Reset();
			Host.Output = Console.WriteLine;
			File.Delete(PrefsFile);
			Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", null);
		}
	}
}
