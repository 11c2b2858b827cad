<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:variable name="project">Solution</xsl:variable>
  <xsl:output method="html" />
  <xsl:template match="/">
    <html>
      <head><title>Lines</title></head>
      <body>
        <h1>Lines of <xsl:value-of select="solution/@name" /></h1>
        <xsl:for-each select="solution/lines/project[$project = 'Solution' or @name = $project]">
          <h2><xsl:value-of select="@name" /> (<xsl:value-of select="@type" />)</h2>
          <table border="1">
            <tr><th>File</th><th>Type</th><th>Source</th><th>Comment</th><th>Mixed</th><th>Blank</th><th>Total</th><th>Size</th></tr>
            <xsl:for-each select="file">
              <tr>
                <td><xsl:value-of select="@name" /></td><td><xsl:value-of select="@type" /></td>
                <td><xsl:value-of select="@source" /></td><td><xsl:value-of select="@comment" /></td>
                <td><xsl:value-of select="@mixed" /></td><td><xsl:value-of select="@blank" /></td>
                <td><xsl:value-of select="@total" /></td><td><xsl:value-of select="@size" /></td>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
