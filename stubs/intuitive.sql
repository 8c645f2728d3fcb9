-- Stand-in for the Intuitive ERP database (another program's database): the tables the API reads,
-- a few customer types and payment terms, and TTS_uspAddNewCustomer.

CREATE TABLE CustomerType (CustomerTypeID serial PRIMARY KEY, Description varchar(100) NOT NULL);
INSERT INTO CustomerType (Description) VALUES ('Dealer'), ('End User'), ('Distributor'), ('OEM');

CREATE TABLE PaymentTerm (PaymentTermID serial PRIMARY KEY, Description varchar(100) NOT NULL);
INSERT INTO PaymentTerm (Description) VALUES ('Net 30'), ('Net 60'), ('Due on Receipt'), ('Prepaid');

CREATE TABLE Customer (
    CustomerID serial PRIMARY KEY,
    CustomerName varchar(200) NOT NULL,
    CustomerTypeID int REFERENCES CustomerType,
    PaymentTermID int REFERENCES PaymentTerm,
    Address varchar(200),
    City varchar(100),
    State varchar(100),
    Country varchar(100),
    Zip varchar(20),
    ModifiedDate timestamp NOT NULL DEFAULT (now() AT TIME ZONE 'UTC')
);

CREATE TABLE Contact (
    ContactID serial PRIMARY KEY,
    CustomerID int NOT NULL REFERENCES Customer,
    FirstName varchar(100),
    LastName varchar(100),
    Email varchar(200),
    Phone varchar(50),
    PhoneExt varchar(20),
    Phone2 varchar(50),
    PhoneExt2 varchar(20),
    ModifiedDate timestamp NOT NULL DEFAULT (now() AT TIME ZONE 'UTC')
);

CREATE TABLE SalesOrder (
    SalesOrderID varchar(20) PRIMARY KEY,
    CustomerID int REFERENCES Customer,
    OrderDate timestamp,
    Status varchar(50),
    TotalAmount numeric(12, 2)
);

CREATE TABLE SalesOrderItem (
    SalesOrderItemID serial PRIMARY KEY,
    SalesOrderID varchar(20) NOT NULL REFERENCES SalesOrder,
    SerialNo varchar(50),
    ModelNo varchar(50),
    Description varchar(200),
    Quantity int
);

CREATE FUNCTION TTS_uspAddNewCustomer(p_CustomerName varchar, p_CustomerTypeID int, p_PaymentTermID int, p_Address varchar,
    p_City varchar, p_State varchar, p_Country varchar, p_Zip varchar, p_FirstName varchar, p_LastName varchar,
    p_Email varchar, p_Phone varchar, p_PhoneExt varchar)
RETURNS TABLE (customerid int, contactid int)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
    v_customerid int;
    v_contactid int;
BEGIN
    INSERT INTO Customer (CustomerName, CustomerTypeID, PaymentTermID, Address, City, State, Country, Zip)
    VALUES (p_CustomerName, p_CustomerTypeID, p_PaymentTermID, p_Address, p_City, p_State, p_Country, p_Zip)
    RETURNING CustomerID INTO v_customerid;
    INSERT INTO Contact (CustomerID, FirstName, LastName, Email, Phone, PhoneExt)
    VALUES (v_customerid, p_FirstName, p_LastName, p_Email, p_Phone, p_PhoneExt)
    RETURNING ContactID INTO v_contactid;
    RETURN QUERY SELECT v_customerid, v_contactid;
END
$$;
