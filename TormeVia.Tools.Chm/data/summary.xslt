<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" />
  <xsl:template match="/">
    <html>
      <head><title>Summary</title></head>
      <body>
        <h1>Summary of <xsl:value-of select="solution/@name" /></h1>
        <table border="1">
          <tr><th>Project</th><th>Version</th><th>Files</th><th>Lines</th><th>Types</th><th>Notes</th></tr>
          <xsl:for-each select="solution/build/project">
            <xsl:variable name="name" select="@name" />
            <tr>
              <td><xsl:value-of select="@name" /></td>
              <td><xsl:value-of select="concat(@major, '.', @minor, '.', @build, '.', @revision)" /></td>
              <td><xsl:value-of select="count(/solution/lines/project[@name = $name]/file)" /></td>
              <td><xsl:value-of select="sum(/solution/lines/project[@name = $name]/file/@total)" /></td>
              <td><xsl:value-of select="count(/solution/structure/project[@name = $name]/*)" /></td>
              <td><xsl:value-of select="count(/solution/history/project[@name = $name]/version)" /></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
