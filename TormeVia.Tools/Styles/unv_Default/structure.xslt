<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" />
  <xsl:template match="/">
    <html>
      <head><title>Structure - <xsl:value-of select="solution/@name" /></title></head>
      <body>
        <h1>Structure of <xsl:value-of select="solution/@name" /></h1>
        <xsl:apply-templates select="solution/structure" />
      </body>
    </html>
  </xsl:template>

  <xsl:template match="structure">
    <h2>Structure</h2>
    <xsl:for-each select="project">
      <h3><xsl:value-of select="@name" /></h3>
      <xsl:for-each select="*">
        <h4><xsl:value-of select="concat(@access, ' ', local-name(), ' ', @name)" /><xsl:if test="@bases != ''"> : <xsl:value-of select="@bases" /></xsl:if></h4>
        <p><xsl:value-of select="@doc" /></p>
        <table border="1">
          <tr><th>Kind</th><th>Access</th><th>Type</th><th>Name</th><th>Parameters</th><th>Description</th></tr>
          <xsl:for-each select="*">
            <tr>
              <td><xsl:value-of select="local-name()" /></td>
              <td><xsl:value-of select="@access" /></td>
              <td><xsl:value-of select="@type" /><xsl:value-of select="@rettype" /></td>
              <td><xsl:value-of select="@name" /></td>
              <td>
                <xsl:for-each select="parameter">
                  <xsl:value-of select="concat(@type, ' ', @name)" /><xsl:if test="@doc != ''">: <xsl:value-of select="@doc" /></xsl:if><br />
                </xsl:for-each>
              </td>
              <td><xsl:value-of select="@doc" /><xsl:if test="@return != ''"> Returns: <xsl:value-of select="@return" /></xsl:if></td>
            </tr>
          </xsl:for-each>
        </table>
      </xsl:for-each>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
