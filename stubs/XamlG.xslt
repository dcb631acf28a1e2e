<?xml version="1.0" encoding="utf-8"?>
<!-- Stand-in for Xamarin.Forms' XamlG: from a page's XAML, the partial class with a field for each x:Name
     and InitializeComponent(), which loads the XAML at run time and fetches the named views. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:x="http://schemas.microsoft.com/winfx/2009/xaml">
  <xsl:output method="text" />

  <xsl:template match="/*">
    <xsl:variable name="class" select="substring-after(@x:Class, '.')" />
namespace <xsl:value-of select="substring-before(@x:Class, '.')" />
{
    partial class <xsl:value-of select="$class" />
    {<xsl:for-each select="//*[@x:Name]">
        private global::Xamarin.Forms.<xsl:value-of select="concat(local-name(), ' ', @x:Name)" />;</xsl:for-each>

        private void InitializeComponent()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(<xsl:value-of select="$class" />));<xsl:for-each select="//*[@x:Name]">
            this.<xsl:value-of select="@x:Name" /> = this.FindByName&lt;global::Xamarin.Forms.<xsl:value-of select="local-name()" />&gt;("<xsl:value-of select="@x:Name" />");</xsl:for-each>
        }
    }
}
  </xsl:template>

</xsl:stylesheet>
