-- MV8: the blog database of NORSAREL.DataAccess.MV (021), NORSAREL.Logging (016) and
-- NORSAREL.Business.Web's MV8 (019). The tables and columns the code uses, through
-- MV8DataContext and through its SQL text, and the stored procedures it calls. Batches are
-- separated by GO.

CREATE TABLE Posts (
	ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	Title varchar(255) NOT NULL,
	Body text NOT NULL,
	FriendlyName varchar(255) NULL,
	isEnabled bit NOT NULL,
	created datetime NOT NULL DEFAULT GETDATE()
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
CREATE TABLE CategoryToPosts (
	PID int NOT NULL REFERENCES Posts (ID),
	CID int NOT NULL,
	PRIMARY KEY (PID, CID)
)
GO
CREATE TABLE Galleries (
	id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	Filename varchar(255) NULL,
	ThumbnailFilename varchar(255) NULL,
	isDeepZoom bit NOT NULL
)
GO
CREATE TABLE SearchResults (
	ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	Engine varchar(50) NULL,
	Query varchar(255) NULL
)
GO
CREATE TABLE Sessions (
	ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	dStarted datetime NOT NULL,
	dEnded datetime NULL
)
GO
CREATE TABLE Activities (
	ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	PID int NULL REFERENCES Posts (ID),
	SID int NOT NULL,
	Request varchar(255) NULL,
	Referrer varchar(255) NULL,
	[DateTime] datetime NOT NULL
)
GO
CREATE TABLE Histories (
	ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	IPID int NOT NULL,
	Event varchar(255) NULL,
	Detail text NULL,
	[datetime] datetime NOT NULL
)
GO
CREATE TABLE Errors (
	ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[datetime] datetime NOT NULL,
	Ex text NULL,
	Location varchar(255) NULL,
	Severity tinyint NOT NULL,
	Product tinyint NOT NULL,
	StackTrace text NULL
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
CREATE TABLE Articles (
	id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	title varchar(50) NOT NULL,
	body text NOT NULL,
	created datetime NOT NULL DEFAULT GETDATE()
)
GO
CREATE TABLE Comments (
	id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	body text NOT NULL,
	[datetime] datetime NOT NULL DEFAULT GETDATE()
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
-- The posts as the post manager lists them, newest first.
CREATE PROCEDURE GetPostManagerPosts
AS
	SELECT ID, Title, FriendlyName, isEnabled, created
	FROM Posts
	ORDER BY ID DESC
GO
-- Sessions started per month, newest month first.
CREATE PROCEDURE GetMonthlySessions
AS
	SELECT YEAR(dStarted) AS [Year], MONTH(dStarted) AS [Month], COUNT(ID) AS Sessions
	FROM Sessions
	GROUP BY YEAR(dStarted), MONTH(dStarted)
	ORDER BY YEAR(dStarted) DESC, MONTH(dStarted) DESC
GO
