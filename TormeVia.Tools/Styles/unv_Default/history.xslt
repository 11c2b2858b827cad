<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" />
  <xsl:template match="/">
    <html>
      <head><title>Version history - <xsl:value-of select="solution/@name" /></title></head>
      <body>
        <h1>Version history of <xsl:value-of select="solution/@name" /></h1>
        <xsl:apply-templates select="solution/history" />
      </body>
    </html>
  </xsl:template>

  <xsl:template match="history">
    <h2>Version history</h2>
    <xsl:for-each select="project">
      <h3><xsl:value-of select="@name" /></h3>
      <table border="1">
        <tr><th>Version</th><th>Note</th></tr>
        <xsl:for-each select="version">
          <tr>
            <td><xsl:value-of select="concat(@major, '.', @minor, '.', @build, '.', @revision)" /></td>
            <td><xsl:value-of select="." /></td>
          </tr>
        </xsl:for-each>
      </table>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
