<?xml version="1.0" encoding="utf-8"?>
<!-- toc.hhc entries of the history pages that ChmStyle.Generate writes -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" />
  <xsl:template match="/">
    <LI><OBJECT type="text/sitemap"><param name="Name" value="Version history" /><param name="Local" value="historySolution.html" /></OBJECT></LI>
  </xsl:template>
</xsl:stylesheet>
