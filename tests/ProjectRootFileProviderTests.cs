/*
 * Checks how ProjectRootFileProvider resolves a folder: a project folder name is found from the
 * build output, an empty path stays at the base directory, and a missing folder throws.
 */
using System;
using System.IO;
using Xunit;

namespace MileZo.TestingFramework.Tests
{
    public class ProjectRootFileProviderTests
    {
        [Fact]
        public void FindsProjectFolderFromBuildOutput()
        {
            using var provider = new ProjectRootFileProvider("tests");

            Assert.True(provider.GetFileInfo("MileZo.TestingFramework.Tests.csproj").Exists);
        }

        [Fact]
        public void EmptyPathGivesBaseDirectory()
        {
            using var provider = new ProjectRootFileProvider("");

            Assert.Equal(AppContext.BaseDirectory, provider.Root);
        }

        [Fact]
        public void MissingFolderIsRefused()
        {
            // No such folder exists, so the constructor itself throws.
            Assert.Throws<DirectoryNotFoundException>(() => new ProjectRootFileProvider("no_folder_is_named_this/x"));
        }
    }
}
