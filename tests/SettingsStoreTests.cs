/*
 * Tests SettingsStore against a fresh temporary INI path for each test instance, and deletes that
 * file on dispose. One test writes keys through one store and reads them back through a second
 * store on the same path. Another replaces a key in place and inserts a new one inside its
 * section, leaving the other lines untouched. A third checks that a missing file, section or key
 * reads as an empty string.
 */
using System;
using System.IO;
using Xunit;

namespace TextCompare.Tests
{
    public sealed class SettingsStoreTests : IDisposable
    {
        private readonly string _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");

        public void Dispose()
        {
            File.Delete(_path);
        }

        [Fact]
        public void WhatClosingWritesIsReadBackOnTheNextStart()
        {
            SettingsStore closing = new SettingsStore(_path);
            closing.Write("TextCompareFilePosition", "LocationOption", "1");
            closing.Write("TextCompareFilePosition", "Top", "120");
            closing.Write("TextCompareFilePosition", "Left", "80");
            closing.Write("TextCompareFilePosition", "Height", "500");
            closing.Write("TextCompareFilePosition", "Width", "1124");
            closing.Write("TextCompareFilePosition", "StartState", "0");
            closing.Write("TextCompareFilePosition", "HighlightTextOption", "1");

            // A second instance shares no state with the first, so these reads prove that each
            // Write reached the file.
            SettingsStore starting = new SettingsStore(_path);
            Assert.Equal("1", starting.Read("TextCompareFilePosition", "LocationOption"));
            Assert.Equal("120", starting.Read("TextCompareFilePosition", "Top"));
            Assert.Equal("80", starting.Read("TextCompareFilePosition", "Left"));
            Assert.Equal("500", starting.Read("TextCompareFilePosition", "Height"));
            Assert.Equal("1124", starting.Read("TextCompareFilePosition", "Width"));
            Assert.Equal("0", starting.Read("TextCompareFilePosition", "StartState"));
            Assert.Equal("1", starting.Read("TextCompareFilePosition", "HighlightTextOption"));
        }

        [Fact]
        public void WritingAKeyAgainReplacesItsValueAndKeepsTheOtherLines()
        {
            File.WriteAllLines(_path, new[] { "[TextCompareFilePosition]", "Top=1", "Left=2", "", "[Other]", "Top=7" });
            SettingsStore store = new SettingsStore(_path);

            store.Write("TextCompareFilePosition", "Top", "3");
            // Width is new, so it goes at sectionEnd, just after Left and before the blank line,
            // because blank lines do not extend a section.
            store.Write("TextCompareFilePosition", "Width", "4");

            Assert.Equal(new[] { "[TextCompareFilePosition]", "Top=3", "Left=2", "Width=4", "", "[Other]", "Top=7" },
                File.ReadAllLines(_path));
        }

        [Fact]
        public void AMissingFileSectionOrKeyReadsAsEmpty()
        {
            SettingsStore store = new SettingsStore(_path);
            Assert.Equal("", store.Read("TextCompareFilePosition", "Top"));
            // Read only loads the file, so reading from a missing path does not create one.
            Assert.False(File.Exists(_path));

            store.Write("Other", "Top", "5");
            // The file now exists but has no such section, and Other has no Left key, so both
            // reads are empty.
            Assert.Equal("", store.Read("TextCompareFilePosition", "Top"));
            Assert.Equal("", store.Read("Other", "Left"));
        }
    }
}
