<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" />
  <xsl:template match="/">
    <html>
      <head><title>Lines - <xsl:value-of select="solution/@name" /></title></head>
      <body>
        <h1>Lines of <xsl:value-of select="solution/@name" /></h1>
        <xsl:apply-templates select="solution/lines" />
      </body>
    </html>
  </xsl:template>

  <xsl:template match="lines">
    <h2>Lines</h2>
    <xsl:for-each select="project">
      <h3><xsl:value-of select="@name" /> (<xsl:value-of select="@type" />)</h3>
      <table border="1">
        <tr><th>File</th><th>Type</th><th>Source</th><th>Comment</th><th>Mixed</th><th>Blank</th><th>Total</th><th>Size</th></tr>
        <xsl:for-each select="file">
          <tr>
            <td><xsl:value-of select="@name" /></td>
            <td><xsl:value-of select="@type" /></td>
            <td><xsl:value-of select="@source" /></td>
            <td><xsl:value-of select="@comment" /></td>
            <td><xsl:value-of select="@mixed" /></td>
            <td><xsl:value-of select="@blank" /></td>
            <td><xsl:value-of select="@total" /></td>
            <td><xsl:value-of select="@size" /></td>
          </tr>
        </xsl:for-each>
        <tr>
          <th colspan="2">All files</th>
          <th><xsl:value-of select="sum(file/@source)" /></th>
          <th><xsl:value-of select="sum(file/@comment)" /></th>
          <th><xsl:value-of select="sum(file/@mixed)" /></th>
          <th><xsl:value-of select="sum(file/@blank)" /></th>
          <th><xsl:value-of select="sum(file/@total)" /></th>
          <th><xsl:value-of select="sum(file/@size)" /></th>
        </tr>
      </table>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
