/*
 * Checks two helpers: TypeLib.Types still lists a type from an assembly in which another type
 * cannot load, and SettingsAsValue clamps an out-of-range value and raises OnChange once.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using MeterFramework.Core.Helpers;
using ValreNor;
using Xunit;

namespace MeterFramework.Tests.Core
{
	public class HelpersTests
	{
		static void Compile(string dll, string code, params string[] references)
		{
			// Compiles the source into the named DLL with the given references and fails the test
			// on any compiler error.
			var options = new CompilerParameters(references, dll);
			CompilerResults results = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options, code);
			Assert.Empty(results.Errors);
		}

		[Fact]
		public void UnitTypesAreFoundInAnAssemblyWhereSomeTypesCannotLoad()
		{
			string dir = Path.Combine(Path.GetTempPath(), "typelib_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string missing = Path.Combine(dir, "MissingBase.dll"), units = Path.Combine(dir, "SomeUnits.dll");
			Compile(missing, "public class MissingBase {}");
			Compile(units, "[System.Runtime.InteropServices.Guid(\"0E5C8D2A-51F4-4C6B-9A77-3D2B6E1F0A11\")] public class Found {}"
				+ " public class Lost : MissingBase {}", missing);
			// Deleting the base DLL after compiling leaves Lost unloadable, which the GetTypes
			// check below confirms.
			File.Delete(missing);
			Assembly assembly = Assembly.LoadFrom(units);
			Assert.Throws<ReflectionTypeLoadException>(() => assembly.GetTypes());

			// Found is identified by the GUID from its Guid attribute.
			Assert.Contains(TypeLib.Types, t => t.GUID == new Guid("0E5C8D2A-51F4-4C6B-9A77-3D2B6E1F0A11"));
			Directory.Delete(dir, true);
		}

		[Fact]
		public void AValueOutOfItsLimitsIsClampedAndTold()
		{
			var setting = new SettingsAsValue<int>(1, 100) { Value = 50 };
			int changes = 0;
			setting.OnChange += () => changes++;

			// 500 is clamped to 100 and raises OnChange; setting 100 again changes nothing, so the
			// count stays 1.
			setting.Value = 500;
			setting.Value = 100;

			Assert.Equal(100, setting.Value);
			Assert.Equal(1, changes);
		}
	}
}
