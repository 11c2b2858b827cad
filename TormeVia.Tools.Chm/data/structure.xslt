<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:variable name="project">Solution</xsl:variable>
  <xsl:output method="html" />
  <xsl:template match="/">
    <html>
      <head><title>Structure</title></head>
      <body>
        <h1>Structure of <xsl:value-of select="solution/@name" /></h1>
        <xsl:for-each select="solution/structure/project[@name = $project]/*">
          <h2><xsl:value-of select="concat(@access, ' ', local-name(), ' ', @fullname)" /></h2>
          <p><xsl:value-of select="@doc" /></p>
          <table border="1">
            <tr><th>Kind</th><th>Access</th><th>Type</th><th>Name</th><th>Parameters</th><th>Description</th></tr>
            <xsl:for-each select="*">
              <tr>
                <td><xsl:value-of select="local-name()" /></td>
                <td><xsl:value-of select="@access" /></td>
                <td><xsl:value-of select="@type" /><xsl:value-of select="@rettype" /></td>
                <td><xsl:value-of select="@name" /></td>
                <td><xsl:for-each select="parameter"><xsl:value-of select="concat(@type, ' ', @name, ' ', @doc)" /><br /></xsl:for-each></td>
                <td><xsl:value-of select="@doc" /></td>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
