<?xml version="1.0" encoding="utf-8"?>
<!-- Plain form of the HTML reports: each group of the report data becomes a titled table, each
     value a row, each titled item (T, V) a "title: value" line. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes"/>
  <xsl:param name="headerBgColor" select="'#326E69'"/>
  <xsl:template match="/*">
    <html>
      <head><title><xsl:value-of select="Case"/></title></head>
      <body><xsl:call-template name="group"/></body>
    </html>
  </xsl:template>
  <xsl:template match="*" name="group">
    <table border="1" cellspacing="0" width="100%">
      <tr><th colspan="2" align="left" bgcolor="{$headerBgColor}"><xsl:value-of select="name()"/></th></tr>
      <xsl:for-each select="*[not(*)][normalize-space()]">
        <tr><td><xsl:value-of select="name()"/></td><td><xsl:value-of select="."/></td></tr>
      </xsl:for-each>
      <xsl:for-each select="*[*]">
        <tr><td colspan="2"><xsl:apply-templates select="."/></td></tr>
      </xsl:for-each>
    </table>
  </xsl:template>
  <xsl:template match="*[T]">
    <b><xsl:value-of select="T"/></b>: <xsl:value-of select="V"/>
  </xsl:template>
</xsl:stylesheet>
