using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Xunit;

namespace KeysManager.Tests
{
  public class KeyInfoTests
  {
    [Fact]
    public void GeneratePin24GivesANewFullDeveloperPinEachTime()
    {
      var key = new KeyInfo();
      key.GeneratePin24();
      byte[] first = key.Pin24;
      key.GeneratePin24();

      Assert.Equal(24, key.Pin24.Length);
      Assert.NotEqual(first, key.Pin24);
      // At least one of bytes 16 to 23 is nonzero, so generation fills past the first 16 bytes.
      Assert.Contains(key.Pin24.Skip(16), b => b != 0);
    }

    [Fact]
    public void DataFileWrittenAndReadBackKeepsPinsAndRebuildsCompanyData()
    {
      var key = new KeyInfo { Pin8 = userDATA.NewUserPin, SerialNumber = "SN-1", PublicPassword = Guid.NewGuid().ToByteArray() };
      key.Company = "ООО Тест";
      key.Password = secretDATA.SecretPass;
      key.GeneratePin24();
      string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "-Data");

      // The form of winMain's SaveData and of its load at start.
      using (StreamWriter wr = new StreamWriter(file, false, Encoding.UTF8))
        new XmlSerializer(typeof(List<KeyInfo>)).Serialize(wr, new List<KeyInfo> { key });
      List<KeyInfo> data;
      using (StreamReader rdr = new StreamReader(file, Encoding.UTF8))
        data = (List<KeyInfo>)new XmlSerializer(typeof(List<KeyInfo>)).Deserialize(rdr);
      string xml = File.ReadAllText(file);
      File.Delete(file);

      // CompanyData is not written to the file. It is built again from Company when the file is
      // read.
      Assert.DoesNotContain("CompanyData", xml);
      KeyInfo back = Assert.Single(data);
      Assert.Equal("SN-1", back.SerialNumber);
      Assert.Equal(key.Pin24, back.Pin24);
      Assert.Equal(Encoding.ASCII.GetBytes("11111111"), back.Pin8);
      Assert.Equal(key.PublicPassword, back.PublicPassword);
      Assert.Equal(secretDATA.SecretPass, back.Password);
      byte[] name = Encoding.UTF8.GetBytes("ООО Тест");
      // CompanyData is the 4-byte length of the UTF-8 name followed by the name's bytes. "ООО
      // Тест" is 15 bytes (seven Cyrillic letters at two bytes each, plus a space), so the length
      // is 15.
      Assert.Equal(BitConverter.GetBytes(name.Length).Concat(name).ToArray(), back.CompanyData);
    }
  }
}
