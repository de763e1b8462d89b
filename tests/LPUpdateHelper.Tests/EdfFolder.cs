namespace LPUpdateHelper.Tests
{
    using System;
    using System.IO;

    /// <summary>
    /// A linked part folder of .edf files in a temp folder of its own, deleted at the end of the test.
    /// </summary>
    public sealed class EdfFolder : IDisposable
    {
        /// <summary>
        /// The linked part folder "lp" sits inside a temp folder of its own, so a test can write a
        /// graphic next to the folder and Dispose still removes it.
        /// </summary>
        readonly string root = Directory.CreateTempSubdirectory("lpu").FullName;

        public EdfFolder()
        {
            this.Path = Directory.CreateDirectory(System.IO.Path.Combine(this.root, "lp")).FullName;
        }

        public string Path { get; }

        /// <summary>
        /// X was edited (its circle is now 5); B embeds X's old content, A embeds B as it stood, C embeds nothing.
        /// </summary>
        public void WriteChain()
        {
            this.Write("X", "<Graphic><Circle Radius=\"5\" /></Graphic>");
            this.Write("B", "<Graphic><Rect /><LinkedPart Name=\"X\"><Circle Radius=\"3\" /></LinkedPart></Graphic>");
            // A names its copy of B "b" in lower case; the tests expect name lookup to ignore
            // case.
            this.Write("A", "<Graphic><LinkedPart Name=\"b\"><Rect /><LinkedPart Name=\"X\"><Circle Radius=\"3\" /></LinkedPart></LinkedPart></Graphic>");
            this.Write("C", "<Graphic><Line /></Graphic>");
        }

        public string Write(string name, string xml)
        {
            string path = this.FileOf(name);
            File.WriteAllText(path, xml);
            return path;
        }

        public string Read(string name)
        {
            return File.ReadAllText(this.FileOf(name));
        }

        public string FileOf(string name)
        {
            return System.IO.Path.Combine(this.Path, name + ".edf");
        }

        public void Dispose()
        {
            // Recursive, so files written beside "lp" go too.
            Directory.Delete(this.root, true);
        }
    }
}
