<?xml version="1.0" encoding="utf-8"?>
<!-- Plain form of the CSV reports: one line a value, "name","value", quotes doubled; a titled
     item (T, V) gives "title","value". -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text"/>
  <xsl:template match="*">
    <xsl:apply-templates select="*"/>
  </xsl:template>
  <xsl:template match="*[not(*)] | *[T]">
    <xsl:call-template name="field"><xsl:with-param name="s" select="concat(name(self::*[not(T)]), T)"/></xsl:call-template>
    <xsl:text>,</xsl:text>
    <xsl:call-template name="field"><xsl:with-param name="s" select="concat(self::*[not(T)], V)"/></xsl:call-template>
    <xsl:text>&#13;&#10;</xsl:text>
  </xsl:template>
  <xsl:template name="field">
    <xsl:param name="s"/>
    <xsl:text>"</xsl:text>
    <xsl:call-template name="quotes"><xsl:with-param name="s" select="$s"/></xsl:call-template>
    <xsl:text>"</xsl:text>
  </xsl:template>
  <xsl:template name="quotes">
    <xsl:param name="s"/>
    <xsl:choose>
      <xsl:when test="contains($s, '&quot;')">
        <xsl:value-of select="concat(substring-before($s, '&quot;'), '&quot;&quot;')"/>
        <xsl:call-template name="quotes"><xsl:with-param name="s" select="substring-after($s, '&quot;')"/></xsl:call-template>
      </xsl:when>
      <xsl:otherwise><xsl:value-of select="$s"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
