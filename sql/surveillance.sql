-- Schema of the MariaDB database that stands in for the page's SQL Server; loaded on every start.
CREATE TABLE IF NOT EXISTS tblSMBlocking (
    nMarketSegmentId INT NOT NULL,
    nIssueRate DECIMAL(18, 2) NOT NULL,
    sDescription VARCHAR(255) NOT NULL,
    sDescriptionNew VARCHAR(255) NOT NULL,
    nVersion BIGINT NOT NULL
);

-- The rows newer than the caller's Version (0 returns all).
CREATE OR REPLACE PROCEDURE stp_LoadSMBlocking(IN pVersion BIGINT)
    SELECT nMarketSegmentId, nIssueRate, sDescription, sDescriptionNew
    FROM tblSMBlocking
    WHERE nVersion > pVersion
    ORDER BY nVersion, nMarketSegmentId;
