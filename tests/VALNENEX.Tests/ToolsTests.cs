// Tests of the VALNENEX.Tools rules that the archive jobs rest on.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using VALNENEX.Tools;
using Xunit;

namespace VALNENEX.Tests
{
    /// <summary>
    /// Each test instance creates its own temporary directory and deletes it recursively
    /// afterwards. Delete errors are swallowed so that a leftover locked file cannot fail a test.
    /// </summary>
    public class ToolsTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" form makes the directory name unique for each instance.
        /// </summary>
        readonly string FDir = Path.Combine(Path.GetTempPath(), "vnx-tools-" + Guid.NewGuid().ToString("N"));

        public ToolsTests() { Directory.CreateDirectory(FDir); }
        public void Dispose() { try { Directory.Delete(FDir, true); } catch { } }

        [Fact]
        public void StringList_KeyValues_DelimitedText_AndFileRoundTrip()
        {
            var l = new TBMDStringList();
            l.Add("FUNC=MCS_DOKEDIT");
            l.Add("D=/tmp/a b.doc");
            l.Add("NOKEY");
            // Names gives the part before '=', or "" for an entry without one. Values returns ""
            // for a missing key instead of throwing. ValueFromIndex returns the whole entry when
            // it has no '='.
            Assert.Equal("D", l.Names[1]);
            Assert.Equal("", l.Names[2]);
            Assert.Equal("/tmp/a b.doc", l.Values["D"]);
            Assert.Equal("", l.Values["X"]);
            Assert.Equal("MCS_DOKEDIT", l.ValueFromIndex[0]);
            Assert.Equal("NOKEY", l.ValueFromIndex[2]);
            // The value itself holds '=', so the split happens at the first '=' only and the query
            // "b=c" stays intact.
            l.Add("URL=http://host/a?b=c");
            Assert.Equal("http://host/a?b=c", l.Values["URL"]);
            Assert.Equal("http://host/a?b=c", l.ValueFromIndex[3]);
            // Removing the URL entry leaves three entries for the delimited text below.
            l.Delete(3);

            // objects: enumerated per list entry, and a cleared list takes the same string again
            var o = new TBMDStringList();
            o.Add("ohne");
            o.AddObject("mit", 7);
            // Objects yields one slot per entry, with null for an entry added without an object.
            Assert.Equal(new object[] { null, 7 }, o.Objects.Cast<object>().ToArray());
            // After Clear, the same string can be added again as a new entry at index 0 that
            // carries the new object.
            o.Clear();
            o.AddObject("mit", 8);
            Assert.Equal(8, o.Objects[0]);

            l.Delimiter = ';';
            // Only the entry containing a space is quoted. SetDelimitedTextEx reverses this and
            // strips the quotes.
            Assert.Equal("FUNC=MCS_DOKEDIT;\"D=/tmp/a b.doc\";NOKEY", l.DelimitedText);
            var d = new TBMDStringList();
            d.SetDelimitedTextEx("x;\"y z\";w", ';');
            Assert.Equal(new[] { "x", "y z", "w" }, new[] { d[0], d[1], d[2] });

            string f = Path.Combine(FDir, "list.ini");
            // The umlauts and the euro sign check that saving and loading keep the characters.
            l.Add("C=Ärger über €");
            l.SaveToFile(f);
            l.SaveToFile(f); // an existing file is replaced, not appended to
            var r = new TBMDStringList();
            r.LoadFromFile(f);
            // Four entries means the second save replaced the file. Appending would have given
            // eight.
            Assert.Equal(4, r.Count());
            Assert.Equal("Ärger über €", r.Values["C"]);
            // A missing file throws rather than producing an empty list.
            Assert.Throws<FileNotFoundException>(() => r.LoadFromFile(Path.Combine(FDir, "missing.ini")));
        }

        [Fact]
        public void GetBMDGUID_DistinctWithinOneClockTick()
        {
            // All 1000 quick successive calls must give different values, so the result cannot
            // repeat between two calls.
            Assert.Equal(1000, Enumerable.Range(0, 1000).Select(i => VALNENEXBasicTools.GetBMDGUID()).Distinct().Count());
        }

        [Fact]
        public void GetASCIIString_Base64EncodesOnlyTextAboveLatin1()
        {
            // Characters up to ÿ (U+00FF, the end of Latin-1) pass through unchanged. The euro
            // sign lies above that range, so the whole string becomes the marker prefix followed
            // by Base64 of its UTF-16 little-endian bytes.
            Assert.Equal("Größe äöü ÿ", VALNENEXBasicTools.GetASCIIString("Größe äöü ÿ"));
            string u = "Rechnung € 5";
            Assert.Equal("!%B64U%!" + Convert.ToBase64String(Encoding.Unicode.GetBytes(u)), VALNENEXBasicTools.GetASCIIString(u));
        }

        [Fact]
        public void NLS_TextFromFile_FallbackLanguage_AndDefaults()
        {
            // line n = text n; HASKEYS files give "id=text" lines
            File.WriteAllLines(Path.Combine(FDir, "OES90001.TXT"), new[] { "header", "Archivieren", "Senden" });
            // With the HASKEYS header, lookup goes by id, so the order of the lines does not
            // matter. A text may contain commas and parentheses.
            File.WriteAllLines(Path.Combine(FDir, "ENG90002.TXT"), new[] { "HASKEYS", "3=Archive", "1=Close", "4=OK (automatic, from Anna)" });
            File.WriteAllLines(Path.Combine(FDir, "OES90003.TXT"), new[] { "header", "Standard" });
            // Files are found as language + number + ".TXT". An empty language argument falls back
            // to the language given here.
            VALNENEXBasicTools.InitNLS(FDir, "OES");

            Assert.Equal("Senden", VALNENEXBasicTools.LoadNLSStringEx(90001, 2, '0', "", "dflt"));
            Assert.Equal("Archive", VALNENEXBasicTools.LoadNLSStringEx(90002, 3, '0', "ENG", "dflt"));
            Assert.Equal("Close", VALNENEXBasicTools.LoadNLSStringEx(90002, 1, '0', "ENG", "dflt"));
            Assert.Equal("OK (automatic, from Anna)", VALNENEXBasicTools.LoadNLSStringEx(90002, 4, '0', "ENG", "dflt"));
            // '0' adds no accelerator. 'X' does not occur in "Archivieren", so '&' goes to the
            // front. 'D' matches the 'd' of "Senden" regardless of case, and '&' is put before it.
            Assert.Equal("&Archivieren", VALNENEXBasicTools.LoadNLSStringEx(90001, 1, 'X', "", "dflt"));
            Assert.Equal("Sen&den", VALNENEXBasicTools.LoadNLSStringEx(90001, 2, 'D', "OES", "dflt"));
            // a language without its file falls back to OES
            Assert.Equal("Standard", VALNENEXBasicTools.LoadNLSStringEx(90003, 1, '0', "ENG", "dflt"));
            // missing id, missing file, id 0
            Assert.Equal("dflt", VALNENEXBasicTools.LoadNLSStringEx(90001, 7, '0', "", "dflt"));
            Assert.Equal("dflt", VALNENEXBasicTools.LoadNLSStringEx(90009, 1, '0', "", "dflt"));
            // Id 0 does not return the header line. It gives the default.
            Assert.Equal("dflt", VALNENEXBasicTools.LoadNLSStringEx(90001, 0, '0', "", "dflt"));
        }

        [Fact]
        public void FileTools_NewFileName_AndRename()
        {
            string f = Path.Combine(FDir, "Brief.doc");
            // A name that does not exist is returned unchanged. Renaming a missing file returns ""
            // and creates nothing.
            Assert.Equal(f, VALNENEXFileTools.GetNewFileName(f));
            Assert.Equal("", VALNENEXFileTools.RenameFile(f, f));

            File.WriteAllText(f, "one");
            // The existing file is moved to its name plus "-" and twelve digits. The content is
            // kept and the old name is freed.
            string r1 = VALNENEXFileTools.RenameFile(f, f);
            Assert.Matches("^" + Regex.Escape(Path.Combine(FDir, "Brief-")) + @"\d{12}\.doc$", r1);
            Assert.False(File.Exists(f));
            Assert.Equal("one", File.ReadAllText(r1));

            File.WriteAllText(f, "two");
            string r2 = VALNENEXFileTools.RenameFile(f, f);
            // The second rename yields the same stamped name as the first, which now exists, so
            // "-0" is added before the extension. The test relies on both renames getting the same
            // twelve digits.
            Assert.Equal(Path.Combine(FDir, Path.GetFileNameWithoutExtension(r1) + "-0.doc"), r2);
            Assert.Equal("two", File.ReadAllText(r2));
        }

        [Fact]
        public void Zip_ZipFilesThenUnZipFileToPath_GivesBackTheFiles()
        {
            var files = new TBMDStringList();
            files.Add(Path.Combine(FDir, "a.txt"));
            files.Add(Path.Combine(FDir, "b.bin"));
            File.WriteAllText(files[0], "Inhalt A");
            File.WriteAllBytes(files[1], new byte[] { 0, 1, 2, 255 });
            string zip = Path.Combine(FDir, "x.zip");
            string outDir = Path.Combine(FDir, "out");
            Directory.CreateDirectory(outDir);

            // BMDZIP is created and called through reflection. The last argument is passed by
            // reference, so the error text is read back from the argument array and used as the
            // assertion message.
            Type t = typeof(TBMDStringList).Assembly.GetType("VALNENEX.Tools.BMDZIP");
            object z = Activator.CreateInstance(t);
            object[] zipArgs = { zip, files, true, "" };
            Assert.True((bool)t.GetMethod("ZipFiles").Invoke(z, zipArgs), (string)zipArgs[3]);
            object[] unzipArgs = { zip, outDir, "", "" };
            Assert.True((bool)t.GetMethod("UnZipFileToPath").Invoke(z, unzipArgs), (string)unzipArgs[3]);

            // The third argument comes back holding the path of the first extracted file.
            Assert.Equal(Path.Combine(outDir, "a.txt"), unzipArgs[2]);
            Assert.Equal("Inhalt A", File.ReadAllText(Path.Combine(outDir, "a.txt")));
            Assert.Equal(new byte[] { 0, 1, 2, 255 }, File.ReadAllBytes(Path.Combine(outDir, "b.bin")));

            // entries in a folder, with the folder's own entry
            using (var zs = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(File.Create(zip)))
            {
                // The archive is rewritten with an explicit folder entry. Extraction must accept
                // that entry and create the folder for the file inside it.
                zs.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry("belege/"));
                zs.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry("belege/c.txt"));
                // The single byte is read back below as the text "C".
                zs.Write(new byte[] { 67 }, 0, 1);
            }
            // unzipArgs is reused, so slots 2 and 3 still hold the values left by the first
            // extraction.
            Assert.True((bool)t.GetMethod("UnZipFileToPath").Invoke(z, unzipArgs), (string)unzipArgs[3]);
            Assert.Equal("C", File.ReadAllText(Path.Combine(outDir, "belege", "c.txt")));
        }
    }
}
