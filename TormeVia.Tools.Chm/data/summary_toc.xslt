<?xml version="1.0" encoding="utf-8"?>
<!-- toc.hhc entries of the summary and comments pages that ChmStyle.Generate writes -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" />
  <xsl:template match="/">
    <LI><OBJECT type="text/sitemap"><param name="Name" value="Summary" /><param name="Local" value="summarySolution.html" /></OBJECT></LI>
    <LI><OBJECT type="text/sitemap"><param name="Name" value="Comments" /><param name="Local" value="commentsSolution.html" /></OBJECT></LI>
  </xsl:template>
</xsl:stylesheet>
