<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" />
  <xsl:template match="/">
    <html>
      <head><title>Comments</title></head>
      <body>
        <h1>Comments of <xsl:value-of select="solution/@name" /></h1>
        <table border="1">
          <tr><th>Name</th><th>Comment</th></tr>
          <xsl:for-each select="solution/structure//*[@doc != '']">
            <tr>
              <td><xsl:value-of select="@fullname" /><xsl:if test="not(@fullname)"><xsl:value-of select="../@fullname" />.<xsl:value-of select="@name" /></xsl:if></td>
              <td><xsl:value-of select="@doc" /></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
