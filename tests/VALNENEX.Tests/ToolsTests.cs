// Tests of the VALNENEX.Tools rules that the archive jobs rest on.
using System;
using System.IO;
using System.Text;
using VALNENEX.Tools;
using Xunit;

namespace VALNENEX.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void Placeholder() { }
    }
}
