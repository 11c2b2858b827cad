<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="build.xslt" />
  <xsl:import href="lines.xslt" />
  <xsl:import href="structure.xslt" />
  <xsl:import href="history.xslt" />
  <xsl:output method="html" />
  <xsl:template match="/">
    <html>
      <head><title>Summary - <xsl:value-of select="solution/@name" /></title></head>
      <body>
        <h1>Summary of <xsl:value-of select="solution/@name" /></h1>
        <xsl:apply-templates select="solution/build | solution/structure | solution/lines | solution/history" />
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
