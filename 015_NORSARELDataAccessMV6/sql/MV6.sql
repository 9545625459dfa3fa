-- MV6: the older blog database of NORSAREL.DataAccess.MV6 (015). The tables and columns the code
-- uses, through MV6DataContext (Posts, Tags, TagToPosts, Activities, and the Article and Linkback
-- entities) and through its SQL text, and the stored procedures it calls. Batches are separated by GO.

CREATE TABLE Posts (
	ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	Title varchar(255) NOT NULL,
	Body text NOT NULL,
	FriendlyName varchar(255) NULL,
	isEnabled bit NOT NULL
)
GO
CREATE TABLE Tags (
	ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	Title varchar(50) NOT NULL
)
GO
CREATE TABLE TagToPosts (
	PID int NOT NULL REFERENCES Posts (ID),
	TID int NOT NULL REFERENCES Tags (ID),
	PRIMARY KEY (PID, TID)
)
GO
CREATE TABLE Activities (
	ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	Referrer varchar(255) NULL,
	[DateTime] datetime NOT NULL
)
GO
CREATE TABLE Articles (
	ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	Title varchar(50) NOT NULL,
	Body text NOT NULL,
	Hits int NOT NULL,
	isEnabled bit NOT NULL,
	Created datetime NOT NULL,
	Modified datetime NOT NULL
)
GO
CREATE TABLE Linkbacks (
	ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	AID int NOT NULL REFERENCES Activities (ID),
	Type int NOT NULL,
	dFirstVerified datetime NULL,
	dLastVerified datetime NULL,
	dCreated datetime NOT NULL,
	SourceURI varchar(255) NOT NULL,
	TargetURI varchar(255) NOT NULL,
	PingbackURI varchar(255) NULL,
	SentXML text NULL,
	RecvXML text NULL,
	StatusCode int NULL,
	StatusMessage varchar(255) NULL,
	About varchar(255) NULL,
	Identifier varchar(255) NULL,
	Title varchar(255) NOT NULL,
	BlogName varchar(100) NULL,
	Excerpt text NULL,
	isOutgoing bit NOT NULL,
	isVerified bit NOT NULL
)
GO
CREATE TABLE SearchResults (
	ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	Engine varchar(50) NULL,
	Query varchar(255) NULL
)
GO
CREATE TABLE Blacklist (
	id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	domain varchar(255) NOT NULL
)
GO
CREATE TABLE BannedWords (
	id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	word varchar(50) NOT NULL
)
GO

-- Hits (activities) per month, newest month first.
CREATE PROCEDURE GetMonthlyHits
AS
	SELECT YEAR([DateTime]) AS [Year], MONTH([DateTime]) AS [Month], COUNT(ID) AS Hits
	FROM Activities
	GROUP BY YEAR([DateTime]), MONTH([DateTime])
	ORDER BY YEAR([DateTime]) DESC, MONTH([DateTime]) DESC
GO
-- Search-engine queries that referred visitors, most frequent first.
CREATE PROCEDURE GetPopularSearchQueries
AS
	SELECT Query, COUNT(ID) AS Searches
	FROM SearchResults
	GROUP BY Query
	ORDER BY COUNT(ID) DESC, Query
GO
