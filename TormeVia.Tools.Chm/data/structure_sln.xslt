<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" />
  <xsl:template match="/">
    <html>
      <head><title>Structure</title></head>
      <body>
        <h1>Structure of <xsl:value-of select="solution/@name" /></h1>
        <xsl:for-each select="solution/structure/project">
          <h2><a href="structure{@name}.html"><xsl:value-of select="@name" /></a></h2>
          <ul>
            <xsl:for-each select="*">
              <li><xsl:value-of select="concat(@access, ' ', local-name(), ' ', @fullname)" /></li>
            </xsl:for-each>
          </ul>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
