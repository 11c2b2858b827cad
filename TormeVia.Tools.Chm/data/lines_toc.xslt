<?xml version="1.0" encoding="utf-8"?>
<!-- toc.hhc entries of the lines pages that ChmStyle.Generate writes -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" />
  <xsl:template match="/">
    <LI><OBJECT type="text/sitemap"><param name="Name" value="Lines" /><param name="Local" value="linesSolution.html" /></OBJECT></LI>
    <UL>
      <xsl:for-each select="solution/lines/project/@name">
        <LI><OBJECT type="text/sitemap"><param name="Name" value="{.}" /><param name="Local" value="lines{.}.html" /></OBJECT></LI>
      </xsl:for-each>
    </UL>
  </xsl:template>
</xsl:stylesheet>
