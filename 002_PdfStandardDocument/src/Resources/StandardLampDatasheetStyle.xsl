<?xml version="1.0" encoding="utf-8"?>
<!-- Data sheet of lamps: turns the XML of EcrionStructureConverter into XSL-FO, one A4 page per lamp
     with its name, number, picture, light-distribution chart, description and lamp data, and the
     manufacturer block at the foot. "Arial" is replaced by the font of the language. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:fo="http://www.w3.org/1999/XSL/Format">
  <xsl:output method="xml" indent="yes" encoding="utf-8"/>
  <xsl:key name="text" match="Text" use="@Name"/>
  <xsl:key name="picture" match="/Datasheet/Picture" use="@Name"/>
  <!-- The names of the ballast texts by the numbers of LampData.IntegratedBallast and RequiredBallast. -->
  <xsl:variable name="ballasts" select="'|0BallastNone|1BallastElectronic|2BallastMagnetic|3BallastElectronicOrMagnetic|'"/>

  <xsl:template match="/Datasheet">
    <fo:root font-family="Arial, sans-serif" font-size="9pt">
      <fo:layout-master-set>
        <fo:simple-page-master master-name="A4" page-height="297mm" page-width="210mm" margin="12mm 15mm 10mm 15mm">
          <fo:region-body margin-bottom="34mm"/>
          <fo:region-after extent="30mm"/>
        </fo:simple-page-master>
      </fo:layout-master-set>
      <xsl:for-each select="LampList/Lamp">
        <fo:page-sequence master-reference="A4">
          <fo:static-content flow-name="xsl-region-after">
            <xsl:call-template name="Manufacturer"/>
          </fo:static-content>
          <fo:flow flow-name="xsl-region-body">
            <xsl:call-template name="Lamp"/>
          </fo:flow>
        </fo:page-sequence>
      </xsl:for-each>
    </fo:root>
  </xsl:template>

  <xsl:template name="Lamp">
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
                <fo:external-graphic src="url('{Picture/@Source}')" content-width="scale-down-to-fit" content-height="scale-down-to-fit" width="64mm" height="64mm"/>
              </xsl:if>
            </fo:block>
          </fo:table-cell>
          <fo:table-cell>
            <fo:block>
              <xsl:if test="Ldc">
                <fo:external-graphic src="url('{Ldc/@Source}')" content-width="scale-to-fit" content-height="scale-to-fit" width="70mm" height="70mm"/>
              </xsl:if>
            </fo:block>
          </fo:table-cell>
        </fo:table-row>
      </fo:table-body>
    </fo:table>
    <fo:block space-before="5mm" linefeed-treatment="preserve"><xsl:value-of select="Description"/></fo:block>
    <fo:block font-style="italic"><xsl:value-of select="Notice[@Type='NoticeDescription']"/></fo:block>
    <fo:table table-layout="fixed" width="120mm" space-before="5mm">
      <fo:table-column column-width="60mm"/>
      <fo:table-column column-width="60mm"/>
      <fo:table-body>
        <xsl:call-template name="Row"><xsl:with-param name="label" select="'PdfTextLampType'"/><xsl:with-param name="value" select="LampType"/></xsl:call-template>
        <xsl:call-template name="Row"><xsl:with-param name="label" select="'PdfTextLampColor'"/><xsl:with-param name="value" select="LampColor"/></xsl:call-template>
        <xsl:call-template name="Row"><xsl:with-param name="label" select="'PdfTextPower'"/><xsl:with-param name="value" select="concat(Power, ' W')"/></xsl:call-template>
        <xsl:call-template name="Row"><xsl:with-param name="label" select="'PdfTextFlux'"/><xsl:with-param name="value" select="concat(Flux, ' lm')"/></xsl:call-template>
        <xsl:call-template name="Row"><xsl:with-param name="label" select="'PdfTextEfficacy'"/><xsl:with-param name="value" select="concat(Efficacy, ' lm/W')"/></xsl:call-template>
        <xsl:call-template name="Row"><xsl:with-param name="label" select="'PdfTextColorTemperature'"/><xsl:with-param name="value" select="ColorTemperature"/></xsl:call-template>
        <xsl:call-template name="Row"><xsl:with-param name="label" select="'PdfTextColorRenderingIndex'"/><xsl:with-param name="value" select="ColorRenderingIndex"/></xsl:call-template>
        <xsl:call-template name="Row"><xsl:with-param name="label" select="'PdfTextSocket'"/><xsl:with-param name="value" select="Socket"/></xsl:call-template>
        <xsl:call-template name="Row"><xsl:with-param name="label" select="'PdfTextVoltage'"/><xsl:with-param name="value" select="concat(Voltage, ' V')"/></xsl:call-template>
        <xsl:call-template name="Row"><xsl:with-param name="label" select="'PdfTextIntegratedBallast'"/><xsl:with-param name="value" select="key('text', substring-before(substring-after($ballasts, concat('|', IntegratedBallast)), '|'))"/></xsl:call-template>
        <xsl:call-template name="Row"><xsl:with-param name="label" select="'PdfTextRequiredBallast'"/><xsl:with-param name="value" select="key('text', substring-before(substring-after($ballasts, concat('|', RequiredBallast)), '|'))"/></xsl:call-template>
        <xsl:call-template name="Row"><xsl:with-param name="label" select="'PdfTextHalfSpreadDivergence'"/><xsl:with-param name="value" select="concat(HalfSpreadDivergence, '°')"/></xsl:call-template>
        <xsl:call-template name="Row">
          <xsl:with-param name="label" select="'PdfTextDimensions'"/>
          <xsl:with-param name="value">
            <xsl:choose>
              <xsl:when test="Shape = 1"><xsl:value-of select="concat(Length, ' x ', Height, ' mm')"/></xsl:when>
              <xsl:otherwise><xsl:value-of select="concat(Length, ' x ', Width, ' x ', Height, ' mm')"/></xsl:otherwise>
            </xsl:choose>
          </xsl:with-param>
        </xsl:call-template>
      </fo:table-body>
    </fo:table>
    <fo:block space-before="6mm" font-size="8pt" color="#666666"><xsl:value-of select="key('text', 'NoticeDesign')"/></fo:block>
  </xsl:template>

  <xsl:template name="Row">
    <xsl:param name="label"/>
    <xsl:param name="value"/>
    <fo:table-row>
      <fo:table-cell padding="0.5mm"><fo:block font-weight="bold"><xsl:value-of select="key('text', $label)"/></fo:block></fo:table-cell>
      <fo:table-cell padding="0.5mm"><fo:block><xsl:value-of select="$value"/></fo:block></fo:table-cell>
    </fo:table-row>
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
