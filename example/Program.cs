// The example host: builds one scene from the game's own components, starts the stand-in servers it needs,
// then runs frames and reads commands from standard input, one a line (see Usage).
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace Example
{
	public static class Program
	{
		public const string Usage =
			"commands: key K | hold K | release K | mouse DX DY | click TEXT [#N] | type TEXT | slider N VALUE |\n" +
			"          wait SECONDS | gui | show NAME | move NAME X Y Z | drop [game|lobby] | quit\n" +
			"key/click/type/slider run 2 frames (the press and the frame after), hold/release/mouse/move/drop 1 frame.";

		public static int Main(string[] args)
		{
			// The first argument picks the scene, menu by default; a second argument is passed on
			// to Scenes.Build as its option.
			string scene = args.Length > 0 ? args[0] : "menu";
			if (Array.IndexOf(Scenes.Names, scene) < 0) {
				Console.WriteLine("unknown scene '" + scene + "'; scenes: " + string.Join(", ", Scenes.Names));
				// An unknown scene returns exit code 2 before anything is built or any server is
				// started.
				return 2;
			}
			try {
				Scenes.Build(scene, args.Length > 1 ? args[1] : null);
				Console.WriteLine("# scene " + scene + " built. " + Usage);
				Host.Step();
				string line;
				// The loop ends at end of input, when Run returns false after quit, or when the
				// game has requested quit.
				while (!Host.QuitRequested && (line = Console.ReadLine()) != null) {
					line = line.Trim();
					// Blank lines and lines starting with # are skipped without echo, so a command
					// file can carry its own comments.
					if (line.Length == 0 || line.StartsWith("#"))
						continue;
					Console.WriteLine("> " + line);
					if (!Run(line))
						break;
				}
				if (Host.QuitRequested)
					Console.WriteLine("# Application.Quit");
			}
			finally {
				// Servers are stopped in finally, so they also stop when Build throws.
				StandIns.StandIn.StopAll();
			}
			return 0;
		}

		/// <summary>Runs one command line; false ends the session.</summary>
		public static bool Run(string line)
		{
			// The command is the text before the first space. rest keeps the remainder trimmed for
			// free-text commands, and a holds its words, so "move My Box 1 2 3" gives a = [My,
			// Box, 1, 2, 3].
			int space = line.IndexOf(' ');
			string cmd = space < 0 ? line : line.Substring(0, space);
			string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			string[] a = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			try {
				switch (cmd) {
				case "key": Host.PressKey(Key(rest)); Frames(2); break;
				case "hold": Host.HoldKey(Key(rest)); Frames(1); break;
				case "release": Host.ReleaseKey(Key(rest)); Frames(1); break;
				case "mouse": Args(a, 2); Host.SetMouse(Num(a[0]), Num(a[1])); Frames(1); break;
				case "click": Click(rest); Frames(2); break;
				case "type": Host.Type(rest); Frames(2); break;
				case "slider": Args(a, 2); Host.SetSlider((int)Num(a[0]), Num(a[1])); Frames(2); break;
				case "wait": Host.Wait(Num(rest)); break;
				case "gui": foreach (string c in Host.GuiControls) Console.WriteLine("  " + c); break;
				case "show": Show(rest); break;
				case "move": Move(a); Frames(1); break;
				case "drop": Scenes.DropClients(a.Length > 0 ? a[0] : null); Frames(1); break;
				case "quit": return false;
				default: Console.WriteLine("unknown command '" + cmd + "'\n" + Usage); break;
				}
			}
			catch (UsageException e) {
				// An argument error prints the usage, any other exception is printed in full, and
				// in both cases the session goes on.
				Console.WriteLine("bad arguments: " + line + " (" + e.Message + ")\n" + Usage);
			}
			catch (Exception e) {
				Console.WriteLine("error: " + e);
			}
			// A quit requested during the command's frames ends the session even when the command
			// itself succeeded.
			return !Host.QuitRequested;
		}

		// "click TEXT #N" clicks the N-th control with that text.
		static void Click(string rest)
		{
			// The last " #" is used, so "click Join #2" clicks the second Join; in "Team #A" the
			// text after the mark is not a number, so the whole text is clicked.
			int mark = rest.LastIndexOf(" #");
			int n;
			if (mark > 0 && int.TryParse(rest.Substring(mark + 2), out n))
				Host.Click(rest.Substring(0, mark), n);
			else
				Host.Click(rest);
		}

		static void Frames(int n)
		{
			// Stepping stops as soon as quit is requested, even in the middle of a command.
			for (int i = 0; i < n && !Host.QuitRequested; i++)
				Host.Step();
		}

		class UsageException : Exception
		{
			public UsageException(string message) : base(message) { }
		}

		static void Args(string[] a, int n)
		{
			if (a.Length < n)
				throw new UsageException(n + " arguments expected");
		}

		static KeyCode Key(string name)
		{
			KeyCode k;
			if (!Enum.TryParse(name, true, out k))
				throw new UsageException("no KeyCode '" + name + "'");
			return k;
		}

		static float Num(string s)
		{
			float v;
			if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
				throw new UsageException("not a number: '" + s + "'");
			return v;
		}

		static void Move(string[] a)
		{
			Args(a, 4);
			// All words except the last three form the name, so names with spaces work: "My Box 1
			// 2 3" finds "My Box".
			string name = string.Join(" ", a, 0, a.Length - 3);
			GameObject go = GameObject.Find(name);
			if (go == null) {
				Console.WriteLine("no active object named '" + name + "'");
				return;
			}
			// The coordinates are parsed only after the object is found, so a bad number on a
			// missing object only reports the missing name.
			go.transform.position = new Vector3(Num(a[a.Length - 3]), Num(a[a.Length - 2]), Num(a[a.Length - 1]));
		}

		/// <summary>The object: active, position, then each component's public fields and properties, one a line.</summary>
		public static void Show(string name)
		{
			GameObject go = GameObject.Find(name);
			if (go == null) {
				Console.WriteLine("no active object named '" + name + "'");
				return;
			}
			Console.WriteLine(go.name + ": active " + go.activeSelf + ", position " + go.transform.position + ", tag " + go.tag + ", layer " + go.layer);
			foreach (Component c in go.GetComponents<Component>()) {
				Type t = c.GetType();
				Console.WriteLine("  [" + t.Name + "]");
				foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance)) {
					if (Own(f.DeclaringType))
						Line(f.Name, () => f.GetValue(c));
				}
				foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance)) {
					// Write-only properties and indexers are skipped, since they cannot be read
					// without arguments.
					if (Own(p.DeclaringType) && p.CanRead && p.GetIndexParameters().Length == 0)
						Line(p.Name, () => p.GetValue(c));
				}
			}
		}

		// Members of the common bases (Object, Component, MonoBehaviour) are left out; Behaviour.enabled is shown.
		static bool Own(Type declaring)
		{
			return declaring != typeof(UnityEngine.Object) && declaring != typeof(Component)
				&& declaring != typeof(MonoBehaviour) && declaring != typeof(uLink.MonoBehaviour) && declaring != typeof(object);
		}

		static void Line(string name, Func<object> get)
		{
			object v;
			try {
				// A getter that throws drops its line instead of aborting the whole listing.
				v = get();
			}
			catch (Exception) {
				return;
			}
			Console.WriteLine("    " + name + " = " + Text(v, 0));
		}

		static string Text(object v, int depth)
		{
			// Tested before the null check: a destroyed Unity object compares equal to null
			// through Unity's == overload and prints as destroyed, while a real null reference
			// does not match the type test and prints as null.
			if (v is UnityEngine.Object uo)
				return uo == null ? "null (destroyed)" : "'" + uo.name + "' (" + uo.GetType().Name + ")";
			if (v == null)
				return "null";
			if (v is string s)
				return "\"" + s + "\"";
			// Strings were handled first because they are IEnumerable too. Only top-level
			// collections are expanded, up to 8 items and then "...", while nested ones fall
			// through to Convert.ToString.
			if (v is IEnumerable e && depth == 0) {
				var parts = new System.Collections.Generic.List<string>();
				foreach (object o in e) {
					if (parts.Count == 8) { parts.Add("..."); break; }
					parts.Add(Text(o, 1));
				}
				return "[" + string.Join(", ", parts) + "]";
			}
			// Invariant culture keeps decimals printed with a point.
			return Convert.ToString(v, CultureInfo.InvariantCulture);
		}
	}
}
