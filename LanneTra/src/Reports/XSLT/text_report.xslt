<?xml version="1.0" encoding="utf-8"?>
<!-- Plain form of the text report: one line a value, "name: value", indented by depth; a titled
     item (T, V) gives "title: value". -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text"/>
  <xsl:template match="*">
    <xsl:param name="indent" select="''"/>
    <xsl:value-of select="concat($indent, name())"/>
    <xsl:if test="not(*)">: <xsl:value-of select="."/></xsl:if>
    <xsl:text>&#13;&#10;</xsl:text>
    <xsl:apply-templates select="*">
      <xsl:with-param name="indent" select="concat($indent, '  ')"/>
    </xsl:apply-templates>
  </xsl:template>
  <xsl:template match="*[T]">
    <xsl:param name="indent" select="''"/>
    <xsl:value-of select="concat($indent, T, ': ', V, '&#13;&#10;')"/>
  </xsl:template>
</xsl:stylesheet>
