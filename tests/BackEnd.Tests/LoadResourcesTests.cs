using System;
using System.Globalization;
using LoadResources;
using Xunit;

namespace BackEnd.Tests
{
    public class LoadResourcesTests
    {
        [Fact]
        public void LStringRendersInTheCurrentCultureOrTheOneGiven()
        {
            var fr = new CultureInfo("fr-FR");
            var en = new CultureInfo("en-US");
            var txt = new LString("Total {0:N2} le {1:d}", 1234.5, new DateTime(2026, 3, 1));
            Assert.Equal("Total 1,234.50 le 3/1/2026", txt.Translate(en));
            Assert.Equal("Total 1" + fr.NumberFormat.NumberGroupSeparator + "234,50 le 01/03/2026", txt.Translate(fr));
            CultureInfo old = LoadPack.CurrentCulture;
            try
            {
                LoadPack.CurrentCulture = en;
                Assert.Equal("Total 1,234.50 le 3/1/2026", txt.ToString());
            }
            finally { LoadPack.CurrentCulture = old; }
            // Without arguments the text is not formatted: braces stay.
            Assert.Equal("{braces} stay", new LString("{braces} stay").Translate(en));
        }
    }
}
