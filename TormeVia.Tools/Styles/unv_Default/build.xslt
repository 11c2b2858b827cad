<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" />
  <xsl:template match="/">
    <html>
      <head><title>Versions - <xsl:value-of select="solution/@name" /></title></head>
      <body>
        <h1>Versions of <xsl:value-of select="solution/@name" /></h1>
        <xsl:apply-templates select="solution/build" />
      </body>
    </html>
  </xsl:template>

  <xsl:template match="build">
    <h2>Versions</h2>
    <table border="1">
      <tr><th>Project</th><th>Version</th></tr>
      <xsl:for-each select="project">
        <tr>
          <td><xsl:value-of select="@name" /></td>
          <td><xsl:value-of select="concat(@major, '.', @minor, '.', @build, '.', @revision)" /></td>
        </tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
