using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using Utilities.Extensions;
using Utilities.Helpers;
using Utilities.Helpers.BullZip;
using Utilities.Menu;
using Utilities.ModuleStructure;
using Utilities.ModuleStructure.Functions;
using Utilities.ModuleStructure.Modules;
using Utilities.MVVM;
using Utilities.XmlParsing;
using Xunit;

namespace Utilities.Tests
{
  public class UtilitiesTests
  {
    /// <summary>
    /// A GUID prefix keeps file names from clashing between tests and between runs.
    /// </summary>
    static string Temp(string name) => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + name);

    /// <summary>
    /// Runs the action on a worker and fails after 10 seconds, so a read that never ends fails the
    /// test instead of hanging it.
    /// </summary>
    static void EndsInTime(Action action) => Assert.True(Task.Run(action).Wait(10000), "did not end");

    class Sample : ViewModelBase
    {
      string name;
      public string Name { get { return name; } set { name = value; OnPropertyChanged(o => o.Name); } }
      public int Id { get; set; }
    }

    [Fact]
    public void ViewModelRaisesTheNameItsLambdaReadsAndCommandsRunTheirDelegates()
    {
      var vm = new Sample();
      var raised = new List<string>();
      vm.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
      vm.Name = "run 1";
      // Exactly the property the lambda reads is raised, and only once.
      Assert.Equal(new[] { "Name" }, raised);

      object executed = null;
      var command = new ObjectRelayCommand(p => executed = p, p => p != null);
      // CanExecute follows the predicate. A command made without a predicate can always run.
      Assert.False(command.CanExecute(null));
      Assert.True(command.CanExecute("x"));
      command.Execute("x");
      Assert.Equal("x", executed);
      Assert.True(new ObjectRelayCommand(p => { }).CanExecute(null));
    }

    [Fact]
    public void LinqFieldsReadBackWhatWasWrittenInAnyCulture()
    {
      var culture = Thread.CurrentThread.CurrentCulture;
      // ru-RU writes decimals with a comma, so 0.5 would not read back if either side used the
      // current culture.
      Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
      try
      {
        int? missing = null;
        // Null content gives an empty HoldFor element, which reads as null both as an int and as a
        // string.
        var e = new XElement("Cycle", new XElement("RepeatCount", 40), new XElement("HoldFor", missing),
          new XElement("ID", 12345678901L), new XElement("Percent", 0.5), new XElement("IsDenature", "True"),
          new XElement("Name", "A"), new XElement("Sub", new XElement("Deep", 1)),
          new XElement("Reading", "1"), new XElement("Reading", "2"));
        var read = XElement.Parse(e.ToString());
        Assert.Equal(40, LinqSerilizationUtils.GetElementIntValue(read, "RepeatCount"));
        Assert.Null(LinqSerilizationUtils.GetElementIntValue(read, "HoldFor"));
        Assert.Null(LinqSerilizationUtils.GetElementIntValue(read, "Absent"));
        // Only direct children are looked at, so Deep under Sub gives null.
        Assert.Null(LinqSerilizationUtils.GetElementIntValue(read, "Deep"));
        Assert.Equal(12345678901L, LinqSerilizationUtils.GetElementLongValue(read, "ID"));
        Assert.Equal(0.5, LinqSerilizationUtils.GetElementDoubleValue(read, "Percent"));
        Assert.True(LinqSerilizationUtils.GetElementBoolValue(read, "IsDenature", "True", "False"));
        // A value that matches neither the true text nor the false text gives null.
        Assert.Null(LinqSerilizationUtils.GetElementBoolValue(read, "Name", "True", "False"));
        Assert.Null(LinqSerilizationUtils.GetElementStringValue(read, "HoldFor"));
        Assert.Equal(new[] { "1", "2" }, LinqSerilizationUtils.GetElementsByName(read, "Reading").Select(x => x.Value));
        // A null element gives an empty sequence.
        Assert.Empty(LinqSerilizationUtils.GetElementsByName(null, "Reading"));
      }
      finally
      {
        Thread.CurrentThread.CurrentCulture = culture;
      }
    }

    public class Item : IXmlSerializable
    {
      public string Name;
      public XmlSchema GetSchema() => null;
      public void ReadXml(XmlReader reader) => Name = reader.GetAttribute("Name");
      public void WriteXml(XmlWriter writer) => writer.WriteAttributeString("Name", Name);
    }

    [Fact]
    public void ComponentGroupReadsItsItemsAndEndsOnAnEmptyGroup()
    {
      // The self-closed <Items/> has no end tag, and the read must still stop there.
      foreach (var group in new[] { "<Items><Item Name=\"a\"/><Item Name=\"b\"/></Items>", "<Items/>" })
      {
        var list = new List<Item>();
        EndsInTime(() =>
        {
          var reader = XmlReader.Create(new StringReader(group));
          reader.MoveToContent();
          reader.ReadComponentGroup("Items", "Item", ref list);
        });
        Assert.Equal(group == "<Items/>" ? "" : "ab", string.Concat(list.Select(i => i.Name)));
      }
    }

    class Module : IFunctionModule, IModuleOptions
    {
      /// <summary>
      /// This module is both a function module and an options module, so both lists on
      /// ModuleManager find it.
      /// </summary>
      public IEnumerable<IModuleFunctionGroup> ModuleFunctionGroups => new IModuleFunctionGroup[0];
      public IOptionsWorkspace ModuleOptions => null;
    }

    class Extensions : IExtensionsManager
    {
      public readonly List<object> Composed = new List<object>();
      public readonly Module Module = new Module();
      public bool Compose(object me, string path) { Composed.Add(path); return true; }
      /// <summary>
      /// Only the single-path Compose and GetAllModules should be called. The others throw, so any
      /// other use fails the test.
      /// </summary>
      public bool Compose(object me, string[] directories) => throw new NotSupportedException();
      public bool Compose(object me, string[] directories, Assembly[] assemblies) => throw new NotSupportedException();
      public T GetModule<T>() => throw new NotSupportedException();
      public IEnumerable<T> GetAllModules<T>() => new[] { Module }.OfType<T>();
      public void AddDirectory(string path) { }
      public void AddDirectoryOfType<T>(string path) { }
      public void RemoveDirectory(string path) { }
    }

    [Fact]
    public void ModulesComeFromTheComposedDirectoryAndConfigurationAnswersFromData()
    {
      var extensions = new Extensions();
      ExtensionsManager.Initialize(extensions);
      ModuleManager.Initialize("modules");
      // Initialize composes exactly the directory it is given.
      Assert.Equal(new object[] { "modules" }, extensions.Composed);
      Assert.Same(extensions.Module, ModuleManager.FunctionModules.Single());
      Assert.Same(extensions.Module, ModuleManager.ModulesOptions.Single());

      // ModuleConfiguration.Data is static and shared. A new configuration answers from it, not
      // from its own FunctionTags.
      ModuleConfiguration.Data.FunctionTags.Add("Print");
      Assert.True(new ModuleConfiguration().IsFunctionOpened("Print"));
      Assert.False(new ModuleConfiguration { FunctionTags = { "Edit" } }.IsFunctionOpened("Edit"));
    }

    [Fact]
    public void AnEmptyMenuSavedAndLoadedAgainEnds()
    {
      var file = Temp("menu.xml");
      UserMenu.SaveMenu(file, new UserMenu { Name = "Main" });
      UserMenu menu = null;
      // A saved menu with no groups must load again without looping.
      EndsInTime(() => menu = UserMenu.GetMenu(file, new IFunctionModule[0]));
      Assert.Equal("Main", menu.Name);
      Assert.Empty(menu.Groups);
    }

    [Fact]
    public void AMenuWhoseLastGroupIsEmptyLoadsAgain()
    {
      // As SaveMenu writes a group without sub-groups.
      var xml = "<UserMenu DisplayName=\"Main\"><UserMenuGroup DisplayName=\"empty\" /></UserMenu>";
      var menu = new UserMenu();
      EndsInTime(() => menu.ReadXml(XmlReader.Create(new StringReader(xml))));
      Assert.Equal("Main", menu.Name);
      Assert.Empty(menu.Groups);
    }

    [Fact]
    public void PdfSettingsReadThePrinterSectionAndTreatAMissingFileAsEmpty()
    {
      var file = Temp("settings.ini");
      // The keys are indented, and a key with the same name sits in another section. The lookup
      // ignores case and indentation and reads only [PDF Printer].
      File.WriteAllText(file, "[Other]\r\nOutput=no\r\n[PDF Printer]\r\n  Output=C:\\out.pdf\r\n  ShowSettings=never\r\n");
      var settings = new PdfSettings();
      settings.LoadSettings(file);
      Assert.Equal("C:\\out.pdf", settings.GetValue("output"));
      Assert.Equal("never", settings.GetValue("ShowSettings"));
      // A missing file clears the values read earlier instead of keeping them.
      settings.LoadSettings(file + ".missing");
      Assert.Null(settings.GetValue("Output"));
      // As written for a printer before version 7: UTF-16 without a byte order mark.
      File.WriteAllText(file, "[PDF Printer]\r\n  Output=C:\\old.pdf\r\n", new UnicodeEncoding(false, false));
      // UTF-16 with no byte order mark must read the same as the first file.
      settings.LoadSettings(file);
      Assert.Equal("C:\\old.pdf", settings.GetValue("Output"));
    }

    [Fact]
    public void ZipEntryWrittenFromAFileExtractsToTheSameBytes()
    {
      var source = Temp("source.txt");
      File.WriteAllText(source, "N\r\nA10,10,0,3,1,1,N,\"label\"\r\nP1\r\n");
      var zip = new MemoryStream();
      // IsStreamOwner false leaves the MemoryStream open after the zip is finished, so it can be
      // read back.
      using (var output = new ZipOutputStream(zip) { IsStreamOwner = false })
        output.PutNextFile("label.txt", source);
      zip.Position = 0;
      // The target folder does not exist yet. ExtractFile has to create it.
      var target = Path.Combine(Temp("dir"), "label.txt");
      using (var input = new ZipInputStream(zip))
      {
        Assert.Equal("label.txt", input.GetNextEntry().Name);
        input.ExtractFile(target);
      }
      Assert.Equal(File.ReadAllText(source), File.ReadAllText(target));
    }

    [Fact]
    public void ParameterStringMatchesWholeNamesOnly()
    {
      // "ba" ends in "a", so matching only the end of a name would give 2.
      var parameters = "ba=2;a=1;";
      Assert.Equal("1", Shugar.GetParameterValue(parameters, "a"));
      Assert.Null(Shugar.GetParameterValue(parameters, "c"));
      Shugar.SetParameterIn(ref parameters, "a", "5");
      Shugar.SetParameterIn(ref parameters, "c", "7");
      // An existing name is replaced where it stands. A new one is appended in the same
      // "name=value;" form.
      Assert.Equal("ba=2;a=5;c=7;", parameters);
    }

    [Fact]
    public void PropertyExpressionReadsAnIntPropertyAsObject()
    {
      // Id is an int, so the built expression has to box it to object.
      var id = ExpressionHelper.BuildPropertyExpression<Sample>("Id").Compile();
      var name = ExpressionHelper.BuildPropertyExpression<Sample>("Name").Compile();
      Assert.Equal(7, id(new Sample { Id = 7 }));
      Assert.Equal("x", name(new Sample { Name = "x" }));
    }

    [Fact]
    public void SiblingStorageIsMadeOnceInsideARelativeDataFolder()
    {
      // A relative folder, so it is made under the working directory and deleted afterwards.
      var folder = "storage" + Guid.NewGuid().ToString("N");
      try
      {
        var sibling = new FileStorage(folder).CreateSibling("labels");
        Assert.Equal(Path.Combine(folder, "labels"), sibling.DataFolder);
        Assert.True(Directory.Exists(sibling.DataFolder));
      }
      finally
      {
        Directory.Delete(folder, true);
      }
    }

    [Fact]
    public void MergeSplitsMatchedNewAndStaleItems()
    {
      // Items of the first list with no match go to ToAdd, and items of the second with no match
      // go to ToDelete. Equalled maps each matched item to its match.
      var merge = CollectionHelper.MergeCollections(new[] { "a", "b" }, new[] { "b", "c" }, (x, y) => x == y);
      Assert.Equal(new[] { "a" }, merge.ToAdd);
      Assert.Equal(new[] { "c" }, merge.ToDelete);
      Assert.Equal("b", merge.Equalled["b"]);
    }
  }
}
