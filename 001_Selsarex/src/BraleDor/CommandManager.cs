/*
 * Keeps a registry of static methods marked with CommandAttribute and runs them from console
 * input. Registration happens once, in the static constructor, and only when the launch argument
 * "-devconsole" is "1" and the game config enables the console. ProcessCommand splits input on
 * ';', tokenizes each part with ParseArgs and hands the tokens to ProcessCommands. Commands take
 * no parameters and instead read the shared Args array through the TryParseNextArg helpers, which
 * consume Args[1].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using XtraOps;

namespace BraleDor
{
	public static class CommandManager
	{
		/// <summary>
		/// Lookups ignore case, and registration lowercases names anyway. A later method with the
		/// same command name overwrites an earlier one.
		/// </summary>
		private static readonly Dictionary<string, MethodInfo> commands = new(StringComparer.OrdinalIgnoreCase);
		public static Dictionary<string, MethodInfo> Commands => commands;

		#region Args Parsing

		static CommandManager()
		{
			// A missing argument or any value other than "1" leaves the registry empty, so every
			// lookup fails.
			if (Ops.TryGetLaunchArg("-devconsole", out string devConsoleState))
			{
				if (devConsoleState != "1")
					return;
			}
			else
				return;

			RegisterCommands_V2();
		}

		private static void RegisterCommands_V2()
		{
			if (!GameConfig.IsDevConsoleEnabled())
				return;

			var assemblies = Ops.GetAssemblies();

			// Assemblies are scanned in this order, so a name repeated in a later assembly
			// replaces the earlier entry.
			InstallCommandsFromAssemblyName(assemblies, "BraleDor");
			InstallCommandsFromAssemblyName(assemblies, "ZaltaTix");
			InstallCommandsFromAssemblyName(assemblies, "DalmeTia");
		}

		[Unused]
		private static void RegisterCommands()
		{
			if (!GameConfig.IsDevConsoleEnabled())
				return;

			// Scans only the executing assembly, unlike the V2 path.
			var typesWithMethods = Assembly.GetExecutingAssembly()
				.GetTypes()
				.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				.Where(m => m.GetCustomAttribute<CommandAttribute>() != null);

			CommandAttribute customAttribute;
			foreach (var methodInfo in typesWithMethods)
			{
				customAttribute = methodInfo.GetCustomAttribute<CommandAttribute>();
				if (customAttribute != null)
					commands[customAttribute.Name.ToLower()] = methodInfo;
			}
		}

		private static void InstallCommandsFromAssemblyName(Assembly[] _assemblies, string _name)
		{
			// Picks the first loaded assembly whose simple name contains the given text.
			InstallCommandsFromAssembly(_assemblies.FirstOrDefault(a => a.GetName().Name.Contains(_name)));
		}

		private static void InstallCommandsFromAssembly(Assembly _assembly)
		{
			var typesWithMethods = _assembly
				.GetTypes().OrderBy(x => x.ToString())
				.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				.Where(m => m.GetCustomAttribute<CommandAttribute>() != null);

			CommandAttribute customAttribute;
			foreach (var methodInfo in typesWithMethods)
			{
				customAttribute = methodInfo.GetCustomAttribute<CommandAttribute>();
				if (customAttribute != null)
					commands[customAttribute.Name.ToLower()] = methodInfo;
			}
		}

		/// <summary>
		/// Tries the alias as given, then lowercased.
		/// </summary>
		public static bool TryGetCommandDesc(string _alias, out string _desc)
		{
			_desc = string.Empty;
			if (Commands.TryGetValue(_alias, out var method))
			{
				var commandAttribute = method.GetCustomAttribute<CommandAttribute>();
				_desc = commandAttribute.Description;
				return true;
			}

			if (Commands.TryGetValue(_alias.ToLowerInvariant(), out method))
			{
				var commandAttribute = method.GetCustomAttribute<CommandAttribute>();
				_desc = commandAttribute.Description;
				return true;
			}

			return false;
		}

		public static string[] GetCommandMatches(string _arg)
		{
			_arg = _arg.ToLowerInvariant();
			// Returns keys that BeginsWith the lowercased prefix, sorted, for completion.
			return Commands.Keys.Where(k => k.BeginsWith(_arg)).OrderBy(k => k).ToArray();
		}

		public static string[] Args
		{
			get => args;
			set => args = value;
		}

		/// <summary>
		/// Shared state between ProcessCommands and the running command; Args[0] is the command
		/// name and Args[1] is the next unread argument.
		/// </summary>
		private static string[] args = Array.Empty<string>();

		private static void ProcessCommands(string[] _args)
		{
			Args = _args;

			if (Args.Length < 1)
				return;

			// Modifies the caller's array in place.
			Args[0] = Args[0].ToLower();

			if (Args[0].ElementAt(0) == '-')
				Args[0] = Args[0].RemovedFromStart("-");

			if (commands.TryGetValue(Args[0], out var methodInfo))
				methodInfo.Invoke(null, Array.Empty<object>());

			// Whatever the command did not consume is treated as further commands: [god, 1, speed,
			// 5], where god takes "1", leaves [god, speed, 5], then [speed, 5] runs next.
			Args = Args.RemoveElementAtIndex(0);
			if (Args.Length != 0)
				ProcessCommands(Args);
		}

		public static void ProcessCommand(string _input)
		{
			// Splitting happens before quote parsing, so a ';' inside quotes still separates
			// commands.
			var inputs = _input.Split(';');
			foreach (var input in inputs)
			{
				ProcessCommands(ParseArgs(input));
			}
		}

		public static string[] ParseArgs(string input)
		{
			// A token is either a quoted run or a run of non-space characters; `say "hi there" 3`
			// gives [say, hi there, 3].
			var matches = new Regex(@"[\""].+?[\""]|[^ ]+").Matches(input);
			var result = new string[matches.Count];

			var i = 0;
			foreach (Match m in matches)
			{
				result[i] = m.Value.Trim('"');
				i++;
			}

			return result;
		}

		public static bool TryParseNextArg_Bool(out bool _result)
		{
			_result = false;
			if (!Args.IsIndexValid(1))
				return false;
			string argStr = Args[1];
			Args = Args.RemoveElementAtIndex(1);
			// Only a leading lowercase 't' or '1' gives true; "yes" and "0" give false.
			_result = argStr[0] is 't' or '1';
			return true;
		}

		public static bool TryParseNextArg_Int(out int _result)
		{
			_result = -1;
			if (!Args.IsIndexValid(1))
				return false;
			string argStr = Args[1];
			// The argument is removed even when parsing fails, so the next call sees the following
			// token.
			Args = Args.RemoveElementAtIndex(1);
			if (!argStr.TryParseInt(ref _result))
				return false;
			return true;
		}

		public static bool TryParseNextArg_Float(out float _result)
		{
			_result = -1f;
			if (!Args.IsIndexValid(1))
				return false;
			string argStr = Args[1];
			Args = Args.RemoveElementAtIndex(1);
			if (!argStr.TryParseFloat(ref _result))
				return false;
			return true;
		}

		public static bool TryParseNextArg_Ulong(out ulong _result)
		{
			_result = 0;
			if (!Args.IsIndexValid(1))
				return false;
			string argStr = Args[1];
			Args = Args.RemoveElementAtIndex(1);
			if (!argStr.TryParseUlong(ref _result))
				return false;
			return true;
		}

		public static bool TryParseNextArg_String(out string _result)
		{
			_result = string.Empty;
			if (!Args.IsIndexValid(1))
				return false;
			string argStr = Args[1];
			Args = Args.RemoveElementAtIndex(1);
			_result = argStr;
			return true;
		}


		public static bool TryParseNextArg_Type(out Type _result)
		{
			_result = null;
			if (!Args.IsIndexValid(1))
				return false;
			string argStr = Args[1];
			Args = Args.RemoveElementAtIndex(1);
			// Returns false when the name does not resolve to a type.
			_result = Ops.TryResolveType(argStr);
			return _result != null;
		}


		public static Type[] GetAllTypes(string assemblyNameSearch)
		{
			var assemblies = Ops.GetAssemblies();
			List<Type> types = new List<Type>();
			foreach (var assembly in assemblies)
			{
				// Substring match on the full name, so several assemblies can contribute types.
				if (!assembly.FullName.Contains(assemblyNameSearch))
					continue;
				
				types.AddRange(assembly.DefinedTypes);
			}

			return types.ToArray();
		}
		
		public static string TakeNextArg()
		{ 
			// Returns null rather than an empty string when nothing remains.
			if (!Args.IsIndexValid(1))
				return null;
			string argStr = Args[1];
			Args = Args.RemoveElementAtIndex(1);
			return argStr;
		}
		

		/// <summary>
		/// Peeks at the next argument without removing it.
		/// </summary>
		public static bool TryGetNextArg(out string _nextArg)
		{
			_nextArg = string.Empty;
			if (!Args.IsIndexValid(1))
				return false;

			_nextArg = Args[1];
			return true;
		}

		public static bool AnyArgumentProvided()
		{
			if (!Args.IsIndexValid(1))
				return false;

			return true;
		}

		private static void PrintStringList(string[] _array, string _title)
		{
			// Builds one string with the count and indexed entries, then logs it once.
			string str = _title + ": (" + _array.Length.Colored() + ")";
			for (int i = 0; i < _array.Length; i++)
			{
				str += "\n    [" + i.Colored() + "] " + _array[i].Clrd(Color.white);
			}

			str += "\n";
			DebugConsole.Log(str);
		}

		#endregion
	}
}
