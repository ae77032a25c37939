<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes"/>
  <xsl:key name="byRootFolder" match="file" use="@rootFolder"/>

  <xsl:template match="/sftFiles">
    <html>
      <head>
        <title>Root Folder List</title>
      </head>
      <body>
        <h1>Root Folder List</h1>
        <xsl:for-each select="file[generate-id() = generate-id(key('byRootFolder', @rootFolder)[1])]">
          <xsl:sort select="@rootFolder"/>
          <h2><xsl:value-of select="@rootFolder"/></h2>
          <table border="1">
            <tr><th>Path</th><th>Created</th><th>Modified</th><th>Size</th></tr>
            <xsl:for-each select="key('byRootFolder', @rootFolder)">
              <tr>
                <td><xsl:value-of select="@path"/></td>
                <td><xsl:value-of select="@created"/></td>
                <td><xsl:value-of select="@modified"/></td>
                <td><xsl:value-of select="@size"/></td>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
