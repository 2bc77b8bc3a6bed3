/*
 * Sends the same IxlaRia category command twice in a new document and checks that only the first
 * one adds the category.
 */
using System.Linq;
using Xunit;

namespace IxlaRia.Tests
{
    public class StartTests
    {
        [Fact]
        public void PlugInStartsAndAddsACategoryOnce()
        {
            Host.NewDocument();
            string output = Host.Run("IxlaRia", "AF_CategoryNew Walls", "AF_CategoryNew Walls");

            Assert.Equal(1, Host.Count(output, "Category 'Walls' added to IxlaRia."));
            Assert.Contains("The Category name 'Walls' already exist.", output);
            // Confirms that the document itself, not just the command output, holds exactly one
            // Walls category.
            Assert.Single(IxlaRia.IxlaRiaDoc.ListAllActiveCategories(), c => c.Name == "Walls");
        }
    }
}
