-- Ralteto_Database: the ticketing database (PostgreSQL).

CREATE TABLE CustomerContact (
    CustomerContactID serial PRIMARY KEY,
    CompanyName varchar(200),
    ContactFirstName varchar(100),
    ContactLastName varchar(100),
    Email varchar(200),
    PhoneNumber varchar(50),
    PhoneExt varchar(20),
    Phone2 varchar(50),
    PhoneExt2 varchar(20),
    City varchar(100),
    State varchar(100),
    Country varchar(100),
    Zip varchar(20),
    IsActive boolean,
    CreatedBy varchar(200),
    CreatedDate timestamp,
    UpdatedBy varchar(200),
    UpdatedDate timestamp,
    IntuitiveCustomerID int,
    IntuitiveContactID int
);

CREATE TABLE TicketStatus (StatusID serial PRIMARY KEY, DisplayName varchar(50) NOT NULL);
INSERT INTO TicketStatus (DisplayName) VALUES ('New'), ('In Progress'), ('On Hold'), ('Completed');

CREATE TABLE TicketPriority (PriorityID serial PRIMARY KEY, DisplayName varchar(50) NOT NULL);
INSERT INTO TicketPriority (DisplayName) VALUES ('High'), ('Medium'), ('Low'), ('Normal');

CREATE TABLE TicketType (TicketTypeID serial PRIMARY KEY, DisplayName varchar(100) NOT NULL);
INSERT INTO TicketType (DisplayName) VALUES ('Technical Support'), ('Service Request'), ('Complaint'), ('Sales Inquiry');

CREATE TABLE ContactMode (ContactModeId serial PRIMARY KEY, DisplayName varchar(100) NOT NULL);
INSERT INTO ContactMode (DisplayName) VALUES ('Phone'), ('Email'), ('Web'), ('Walk-in');

CREATE TABLE TicketHeader (
    TicketHeaderId serial PRIMARY KEY,
    TicketNumber varchar(20) NOT NULL UNIQUE,
    CustomerContactID int REFERENCES CustomerContact,
    Subject varchar(200),
    TicketTypeID int REFERENCES TicketType,
    ContactModeID int REFERENCES ContactMode,
    StatusID int REFERENCES TicketStatus,
    PriorityID int REFERENCES TicketPriority,
    Owner varchar(200),
    Followings varchar(1000),
    CreatedDate timestamptz NOT NULL DEFAULT now(),
    DueDate timestamptz
);

CREATE TABLE TicketComments (
    TicketCommentsID serial PRIMARY KEY,
    TicketHeaderId int NOT NULL REFERENCES TicketHeader,
    Comment text,
    CreatedBy varchar(200),
    CreatedDate timestamp NOT NULL DEFAULT (now() AT TIME ZONE 'UTC')
);

CREATE TABLE ActivityLog (
    ActivityLogID serial PRIMARY KEY,
    TicketHeaderId int NOT NULL REFERENCES TicketHeader,
    Activity text,
    FileName varchar(260),
    CreatedBy varchar(200),
    CreatedDate timestamp NOT NULL DEFAULT (now() AT TIME ZONE 'UTC')
);

CREATE TABLE TicketAttachment (
    TicketAttachmentID serial PRIMARY KEY,
    TicketID int NOT NULL REFERENCES TicketHeader,
    FileName varchar(260),
    isDeleted boolean DEFAULT false,
    CreatedBy varchar(200),
    CreatedDate timestamp NOT NULL DEFAULT (now() AT TIME ZONE 'UTC')
);

CREATE TABLE TicketListColumn (
    ColumnID serial PRIMARY KEY,
    ColumnName varchar(100) NOT NULL UNIQUE,
    DisplayName varchar(100) NOT NULL,
    IsDefault boolean NOT NULL
);
INSERT INTO TicketListColumn (ColumnName, DisplayName, IsDefault) VALUES
    ('TicketNumber', 'Ticket Number', true), ('Date', 'Date', true), ('Subject', 'Subject', true),
    ('CompanyName', 'Company', true), ('ContactName', 'Contact', true), ('Status', 'Status', true),
    ('Priority', 'Priority', true), ('Owner', 'Owner', true), ('DueDate', 'Due Date', false),
    ('TicketType', 'Ticket Type', false), ('ContactMode', 'Contact Mode', false), ('Followings', 'Followers', false);

CREATE TABLE UserTicketListColumn (
    UserName varchar(200) NOT NULL,
    ColumnID int NOT NULL REFERENCES TicketListColumn,
    PRIMARY KEY (UserName, ColumnID)
);

CREATE FUNCTION uspGetTickets()
RETURNS TABLE (TicketHeaderId int, TicketNumber varchar, Subject varchar, CompanyName varchar, ContactName text,
    Date timestamp, DueDate timestamp, DueDateOffset timestamptz, Status varchar, Priority varchar, Owner varchar,
    Followings varchar, TicketTypeID int, TicketType varchar, ContactModeID int, ContactMode varchar)
LANGUAGE sql STABLE AS $$
    SELECT t.TicketHeaderId, t.TicketNumber, t.Subject, c.CompanyName, concat_ws(' ', c.ContactFirstName, c.ContactLastName),
        t.CreatedDate AT TIME ZONE 'UTC', t.DueDate AT TIME ZONE 'UTC', t.DueDate, s.DisplayName, p.DisplayName, t.Owner,
        t.Followings, t.TicketTypeID, ty.DisplayName, t.ContactModeID, m.DisplayName
    FROM TicketHeader t
    LEFT JOIN CustomerContact c ON c.CustomerContactID = t.CustomerContactID
    LEFT JOIN TicketStatus s ON s.StatusID = t.StatusID
    LEFT JOIN TicketPriority p ON p.PriorityID = t.PriorityID
    LEFT JOIN TicketType ty ON ty.TicketTypeID = t.TicketTypeID
    LEFT JOIN ContactMode m ON m.ContactModeId = t.ContactModeID
    ORDER BY t.TicketHeaderId
$$;

CREATE FUNCTION uspGetUserEnabledColumns(p_user varchar)
RETURNS TABLE (ColumnID int, ColumnName varchar, DisplayName varchar, IsEnabled boolean)
LANGUAGE sql STABLE AS $$
    SELECT c.ColumnID, c.ColumnName, c.DisplayName,
        CASE WHEN EXISTS (SELECT 1 FROM UserTicketListColumn u WHERE u.UserName = p_user)
            THEN EXISTS (SELECT 1 FROM UserTicketListColumn u WHERE u.UserName = p_user AND u.ColumnID = c.ColumnID)
            ELSE c.IsDefault END
    FROM TicketListColumn c
    ORDER BY c.ColumnID
$$;

CREATE TABLE Country (CountryID serial PRIMARY KEY, CountryName varchar(100) NOT NULL, CountryCode varchar(3));

CREATE TABLE State (StateID serial PRIMARY KEY, StateName varchar(100) NOT NULL, StateCode varchar(10), CountryID int REFERENCES Country);

CREATE TABLE ProductModel (ModelID serial PRIMARY KEY, ModelName varchar(100) NOT NULL, Description varchar(500));

CREATE TABLE SurveyQuestion (QuestionID serial PRIMARY KEY, Question varchar(500) NOT NULL, SortOrder int NOT NULL);

CREATE TABLE Survey (
    SurveyID serial PRIMARY KEY,
    TicketNumber varchar(20),
    SurveyLink varchar(500) NOT NULL UNIQUE,
    IsCompleted boolean NOT NULL DEFAULT false,
    CompletedDate timestamp
);

CREATE TABLE SurveyAnswer (
    SurveyAnswerID serial PRIMARY KEY,
    SurveyID int NOT NULL REFERENCES Survey,
    QuestionID int NOT NULL REFERENCES SurveyQuestion,
    Answer text
);

CREATE TABLE EmailHistory (
    ID serial PRIMARY KEY,
    TicketID varchar(20),
    ToAddress varchar(1000),
    FromAddress varchar(200),
    Subject varchar(500),
    Body text,
    Attachments varchar(2000),
    EmailType varchar(100),
    UserName varchar(200),
    CreatedOn timestamp
);

CREATE TABLE CustomerContactSyncLog (
    SyncLogID serial PRIMARY KEY,
    SyncDate timestamp,
    NewCount int NOT NULL,
    UpdatedCount int NOT NULL,
    SyncedBy varchar(200)
);
