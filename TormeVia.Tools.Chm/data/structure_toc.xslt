<?xml version="1.0" encoding="utf-8"?>
<!-- toc.hhc entries of the structure pages that ChmStyle.Generate writes -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" />
  <xsl:template match="/">
    <LI><OBJECT type="text/sitemap"><param name="Name" value="Structure" /><param name="Local" value="structureSolution.html" /></OBJECT></LI>
    <UL>
      <xsl:for-each select="solution/structure/project/@name">
        <LI><OBJECT type="text/sitemap"><param name="Name" value="{.}" /><param name="Local" value="structure{.}.html" /></OBJECT></LI>
      </xsl:for-each>
    </UL>
  </xsl:template>
</xsl:stylesheet>
