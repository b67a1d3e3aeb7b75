CREATE TABLE IF NOT EXISTS Patients (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name TEXT,
    Surname TEXT,
    BirthDate TEXT,
    Sex INTEGER,
    HealthInsuranceNumber TEXT
);

CREATE TABLE IF NOT EXISTS Users (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Username TEXT,
    Password TEXT,
    Name TEXT,
    Surname TEXT
);

CREATE TABLE IF NOT EXISTS Examinations (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    PatientId INTEGER,
    UserId INTEGER,
    ExaminationTime TEXT,
    Comment TEXT
);

CREATE TABLE IF NOT EXISTS Images (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    ExaminationId INTEGER,
    FileName TEXT,
    Position INTEGER
);

CREATE TABLE IF NOT EXISTS Birthmarks (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    PatientId INTEGER,
    xLocation INTEGER,
    yLocation INTEGER,
    Position INTEGER,
    FirstBirthmarkTime TEXT
);

CREATE TABLE IF NOT EXISTS BirthmarkImages (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    BirthmarkId INTEGER,
    FileName TEXT,
    Comment TEXT,
    DateTime TEXT
);
