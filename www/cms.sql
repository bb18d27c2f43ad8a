create table [Lorvobex_Admin] (
  [AdminID] int IDENTITY(1,1) PRIMARY KEY,
  [IsSystem] int NOT NULL DEFAULT 0,
  [AdminName] nvarchar(100) NOT NULL DEFAULT '',
  [AdminPass] nvarchar(50) NOT NULL DEFAULT '',
  [LoginIP] nvarchar(100) NOT NULL DEFAULT '',
  [LoginTime] datetime NULL
);
create table [Lorvobex_Online] (
  [OnlineID] int IDENTITY(1,1) PRIMARY KEY,
  [AdminName] nvarchar(100) NOT NULL DEFAULT '',
  [OSessionID] nvarchar(50) NOT NULL DEFAULT '',
  [LoginIP] nvarchar(100) NOT NULL DEFAULT '',
  [LoginTime] datetime NULL,
  [UpdateTime] datetime NULL
);
create table [Lorvobex_Fails] (
  [FailID] int IDENTITY(1,1) PRIMARY KEY,
  [AdminName] nvarchar(100) NOT NULL DEFAULT '',
  [LoginIP] nvarchar(100) NOT NULL DEFAULT '',
  [LoginTime] datetime NULL,
  [FailNum] int NOT NULL DEFAULT 0
);
create table [Lorvobex_Databases] (
  [DbID] int IDENTITY(1,1) PRIMARY KEY,
  [DbName] nvarchar(20) NOT NULL DEFAULT '',
  [DbPath] nvarchar(255) NOT NULL DEFAULT '',
  [AddTime] datetime NULL
);
create table [Lorvobex_Column] (
  [ColumnID] int IDENTITY(1,1) PRIMARY KEY,
  [ParentID] int NOT NULL DEFAULT 0,
  [Depth] int NOT NULL DEFAULT 0,
  [OrderID] int NOT NULL DEFAULT 0,
  [ColumnType] int NOT NULL DEFAULT 0,
  [ColumnName] nvarchar(80) NOT NULL DEFAULT '',
  [ColumnDir] nvarchar(80) NOT NULL DEFAULT '',
  [ColumnTemplate] nvarchar(255) NOT NULL DEFAULT '',
  [InfoTemplate] nvarchar(255) NOT NULL DEFAULT '',
  [Keywords] nvarchar(100) NOT NULL DEFAULT '',
  [Description] nvarchar(200) NOT NULL DEFAULT '',
  [VisitUrl] nvarchar(255) NOT NULL DEFAULT ''
);
create table [Lorvobex_Info] (
  [InfoID] int IDENTITY(1,1) PRIMARY KEY,
  [ColumnID] int NOT NULL DEFAULT 0,
  [IsAudit] int NOT NULL DEFAULT 0,
  [Title] nvarchar(80) NOT NULL DEFAULT '',
  [FontColor] nvarchar(50) NOT NULL DEFAULT '',
  [InfoPic] nvarchar(255) NOT NULL DEFAULT '',
  [Intro] nvarchar(200) NOT NULL DEFAULT '',
  [Content] ntext NULL,
  [Author] nvarchar(255) NOT NULL DEFAULT '',
  [CopyFrom] nvarchar(255) NOT NULL DEFAULT '',
  [IsPic] int NOT NULL DEFAULT 0,
  [IsElite] int NOT NULL DEFAULT 0,
  [ViewCount] int NOT NULL DEFAULT 0,
  [PubTime] datetime NULL,
  [AddTime] datetime NULL,
  [Keywords] nvarchar(100) NOT NULL DEFAULT '',
  [Description] nvarchar(200) NOT NULL DEFAULT '',
  [VisitFile] nvarchar(255) NOT NULL DEFAULT '',
  [VisitUrl] nvarchar(255) NOT NULL DEFAULT ''
);
create table [Lorvobex_Label] (
  [LabelID] int IDENTITY(1,1) PRIMARY KEY,
  [IsSystem] int NOT NULL DEFAULT 0,
  [OrderID] int NOT NULL DEFAULT 0,
  [LabelTitle] nvarchar(80) NOT NULL DEFAULT '',
  [LabelName] nvarchar(80) NOT NULL DEFAULT '',
  [LabelContent] ntext NULL
);
create table [Lorvobex_ALinks] (
  [LinkID] int IDENTITY(1,1) PRIMARY KEY,
  [LinkName] nvarchar(80) NOT NULL DEFAULT '',
  [LinkDes] nvarchar(200) NOT NULL DEFAULT '',
  [LinkUrl] nvarchar(120) NOT NULL DEFAULT ''
);
INSERT INTO [Lorvobex_Admin]([IsSystem],[AdminName],[AdminPass],[LoginIP],[LoginTime]) VALUES(1,'admin@example.com','F1F5A9N5BMD65VFYT7YEJJD5A2FTB1087A81D4DCA06C4910','127.0.0.1','2014-01-16 00:00:00');
