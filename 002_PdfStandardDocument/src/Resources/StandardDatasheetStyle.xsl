<?xml version="1.0" encoding="utf-8"?>
<!-- Data sheet of luminaires: turns the XML of EcrionStructureConverter into XSL-FO, one A4 page per
     article with its name, number, picture, light-distribution chart, description, sizes and lamps,
     and the manufacturer block at the foot. "Arial" is replaced by the font of the language. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:fo="http://www.w3.org/1999/XSL/Format">
  <xsl:output method="xml" indent="yes" encoding="utf-8"/>
  <xsl:key name="text" match="Text" use="@Name"/>
  <xsl:key name="picture" match="/Datasheet/Picture" use="@Name"/>

  <xsl:template match="/Datasheet">
    <fo:root font-family="Arial, sans-serif" font-size="9pt">
      <fo:layout-master-set>
        <fo:simple-page-master master-name="A4" page-height="297mm" page-width="210mm" margin="12mm 15mm 10mm 15mm">
          <fo:region-body margin-bottom="34mm"/>
          <fo:region-after extent="30mm"/>
        </fo:simple-page-master>
      </fo:layout-master-set>
      <xsl:for-each select="ArticleList/Article">
        <fo:page-sequence master-reference="A4">
          <fo:static-content flow-name="xsl-region-after">
            <xsl:call-template name="Manufacturer"/>
          </fo:static-content>
          <fo:flow flow-name="xsl-region-body">
            <xsl:call-template name="Article"/>
          </fo:flow>
        </fo:page-sequence>
      </xsl:for-each>
    </fo:root>
  </xsl:template>

  <xsl:template name="Article">
    <fo:table table-layout="fixed" width="100%">
      <fo:table-column column-width="140mm"/>
      <fo:table-column column-width="40mm"/>
      <fo:table-body>
        <fo:table-row>
          <fo:table-cell>
            <fo:block font-size="20pt" font-weight="bold">
              <xsl:choose>
                <xsl:when test="Notice[@Type='NoticeArticleName']"><xsl:value-of select="Notice[@Type='NoticeArticleName']"/></xsl:when>
                <xsl:otherwise><xsl:value-of select="Name"/></xsl:otherwise>
              </xsl:choose>
            </fo:block>
            <fo:block font-size="11pt" space-before="2mm"><xsl:value-of select="Number"/></fo:block>
          </fo:table-cell>
          <fo:table-cell>
            <fo:block text-align="end"><xsl:value-of select="key('text', 'Date')"/></fo:block>
          </fo:table-cell>
        </fo:table-row>
      </fo:table-body>
    </fo:table>
    <fo:table table-layout="fixed" width="100%" space-before="6mm">
      <fo:table-column column-width="90mm"/>
      <fo:table-column column-width="90mm"/>
      <fo:table-body>
        <fo:table-row>
          <fo:table-cell>
            <fo:block>
              <xsl:if test="Picture">
                <fo:external-graphic src="url('{Picture/@Source}')" content-width="scale-down-to-fit" content-height="scale-down-to-fit" width="80mm" height="80mm"/>
              </xsl:if>
            </fo:block>
          </fo:table-cell>
          <fo:table-cell>
            <fo:block>
              <xsl:if test="Ldc">
                <fo:external-graphic src="url('{Ldc/@Source}')" content-width="scale-to-fit" content-height="scale-to-fit" width="80mm" height="80mm"/>
              </xsl:if>
            </fo:block>
            <fo:block font-style="italic"><xsl:value-of select="Notice[@Type='NoticeLdcDescription']"/></fo:block>
          </fo:table-cell>
        </fo:table-row>
      </fo:table-body>
    </fo:table>
    <fo:block space-before="5mm" linefeed-treatment="preserve"><xsl:value-of select="Description"/></fo:block>
    <fo:block font-style="italic"><xsl:value-of select="Notice[@Type='NoticeDescription']"/></fo:block>
    <xsl:if test="Size">
      <fo:block space-before="3mm">
        <xsl:if test="key('text', 'Dimension')"><xsl:value-of select="key('text', 'Dimension')"/>: </xsl:if>
        <xsl:value-of select="concat(Size/@X, ' x ', Size/@Y, ' x ', Size/@Z, ' mm')"/>
      </fo:block>
    </xsl:if>
    <xsl:if test="Equipment">
      <fo:block space-before="5mm" font-size="11pt" font-weight="bold"><xsl:value-of select="key('text', 'EquipmentHeadline')"/></fo:block>
      <xsl:for-each select="Equipment">
        <fo:block space-before="1mm">
          <xsl:value-of select="concat(Count, ' x ', Lamp/Name)"/>
          <xsl:if test="Lamp/Number != ''"><xsl:value-of select="concat(' (', Lamp/Number, ')')"/></xsl:if>
          <xsl:value-of select="concat(', ', Lamp/Flux, ' lm, ', Load, ' W')"/>
          <xsl:if test="Lamp/ColorTemperature != ''"><xsl:value-of select="concat(', ', Lamp/ColorTemperature)"/></xsl:if>
          <xsl:if test="Lamp/ColorRenderingIndex != '0'"><xsl:value-of select="concat(', Ra ', Lamp/ColorRenderingIndex)"/></xsl:if>
        </fo:block>
      </xsl:for-each>
      <fo:block font-style="italic"><xsl:value-of select="Notice[@Type='NoticeEquipment']"/></fo:block>
    </xsl:if>
    <fo:block space-before="6mm" font-size="8pt" color="#666666"><xsl:value-of select="key('text', 'NoticeDesign')"/></fo:block>
  </xsl:template>

  <xsl:template name="Manufacturer">
    <fo:block border-top="0.5pt solid #999999" padding-top="2mm"/>
    <fo:table table-layout="fixed" width="100%">
      <fo:table-column column-width="45mm"/>
      <fo:table-column column-width="135mm"/>
      <fo:table-body>
        <fo:table-row>
          <fo:table-cell>
            <fo:block>
              <xsl:if test="key('picture', 'ManufLogo')">
                <fo:external-graphic src="url('{key('picture', 'ManufLogo')/@Source}')" content-width="scale-to-fit" content-height="scale-to-fit" width="40mm" height="18mm"/>
              </xsl:if>
            </fo:block>
          </fo:table-cell>
          <fo:table-cell font-size="8pt">
            <fo:block font-weight="bold"><xsl:value-of select="key('text', 'ManufName')"/></fo:block>
            <fo:block><xsl:value-of select="key('text', 'ManufAdress')"/></fo:block>
            <fo:block><xsl:value-of select="key('text', 'ManufMail')"/></fo:block>
            <fo:block><xsl:value-of select="key('text', 'ManufWeb')"/></fo:block>
            <fo:block color="#666666"><xsl:value-of select="key('text', 'ManufNoticeDial')"/></fo:block>
          </fo:table-cell>
        </fo:table-row>
      </fo:table-body>
    </fo:table>
  </xsl:template>
</xsl:stylesheet>
