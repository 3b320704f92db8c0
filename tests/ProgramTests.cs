using System.Windows.Forms;
using ElroMex.Forms;
using Xunit;
using static ElroMex.Tests.ProgramDriver;

namespace ElroMex.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void StartLoadsEveryPluginAndTheAssignatorOffersNone()
        {
            FormGeneral form = Start();
            FormGeneral.PluginsCollection plugins = Get<FormGeneral.PluginsCollection>(form, "_Plugins");
            Assert.Equal(5, plugins.DisplayCollection.Count);
            Assert.Equal(23, plugins.CrossCollection.Count);

            EffectsAssignator assignator = Get<EffectsAssignator>(form, "_EffectsAssignator");
            ComboBox display = Get<ComboBox>(assignator, "comboBoxDisplayEffect"), cross = Get<ComboBox>(assignator, "comboBoxCrossEffect");
            Assert.Equal(5, display.Items.Count);
            Assert.Equal(23, cross.Items.Count);
            Assert.Equal("None", display.SelectedItem);
            Assert.Equal("None", cross.SelectedItem);
            Assert.Same(form, assignator.Parent);
            form.Dispose();
        }
    }
}
