<?xml version="1.0" encoding="utf-8"?>
<!-- toc.hhc entries of the build pages that ChmStyle.Generate writes -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" />
  <xsl:template match="/">
    <LI><OBJECT type="text/sitemap"><param name="Name" value="Versions" /><param name="Local" value="buildSolution.html" /></OBJECT></LI>
  </xsl:template>
</xsl:stylesheet>
