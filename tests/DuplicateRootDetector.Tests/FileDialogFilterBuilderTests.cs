/*
 * Checks the filter string that FileDialogFilterBuilder makes for file dialogs: extensions grouped
 * by file type, the "All Files" entry, and descriptions with and without their extension lists.
 */
using SyraFen;
using Xunit;

namespace PelraVio.AppVSuite.DuplicateRootDetector.Tests
{
	public class FileDialogFilterBuilderTests
	{
		[Fact]
		public void ExtensionsOfOneFileTypeShareAnEntryAndAllFilesComesLast()
		{
			// "*" stands for All Files and goes last wherever it was added; " xml " is trimmed;
			// htm joins html's entry after it, in the order added.
			FileDialogFilterBuilder builder = new FileDialogFilterBuilder();
			builder.AddExtension("*");
			builder.AddExtension("html");
			builder.AddExtension(" xml ");
			builder.AddExtension("htm");

			Assert.Equal("HTML document (*.html, *.htm)|*.html;*.htm|XML document (*.xml)|*.xml|All Files (*.*)|*.*", builder.FilterString);

			builder.ShowExtensions = false;
			Assert.Equal("HTML document|*.html;*.htm|XML document|*.xml|All Files|*.*", builder.FilterString);
		}

		[Fact]
		public void AllFilesIsAddedOnlyWhenAskedFor()
		{
			FileDialogFilterBuilder builder = new FileDialogFilterBuilder();
			builder.AddExtension("xsl");
			// A leading dot is dropped, and All Files appears only once IncludeAllFiles is set.
			builder.AddExtension(".xslt");
			Assert.Equal("XSLT stylesheet (*.xsl, *.xslt)|*.xsl;*.xslt", builder.FilterString);

			builder.IncludeAllFiles = true;
			Assert.Equal("XSLT stylesheet (*.xsl, *.xslt)|*.xsl;*.xslt|All Files (*.*)|*.*", builder.FilterString);
		}

		[Fact]
		public void AnExtensionNoFileTypeClaimsHasAnEmptyDescription()
		{
			FileDialogFilterBuilder builder = new FileDialogFilterBuilder();
			builder.AddExtension("no-such-extension");
			// The description is empty, but the " (*.ext)" part remains.
			Assert.Equal(" (*.no-such-extension)|*.no-such-extension", builder.FilterString);
		}
	}
}
