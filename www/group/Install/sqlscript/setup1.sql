create table [Lorvobex_Users] (
  [UserID] int IDENTITY(1,1) PRIMARY KEY,
  [IsLocked] int NOT NULL DEFAULT 0,
  [UserType] int NOT NULL DEFAULT 0,
  [UserName] nvarchar(255) NOT NULL DEFAULT '',
  [UserPass] nvarchar(64) NOT NULL DEFAULT '',
  [NickName] nvarchar(50) NOT NULL DEFAULT '',
  [UserFace] nvarchar(255) NOT NULL DEFAULT '',
  [UserSign] nvarchar(255) NOT NULL DEFAULT '',
  [AddTime] datetime NULL,
  [LoginIP] nvarchar(50) NOT NULL DEFAULT '',
  [LoginTime] datetime NULL,
  [ViewCount] int NOT NULL DEFAULT 0,
  [TopicCount] int NOT NULL DEFAULT 0,
  [PostCount] int NOT NULL DEFAULT 0,
  [GroupCount] int NOT NULL DEFAULT 0,
  [IsExpert] int NOT NULL DEFAULT 0
);
create table [Lorvobex_Groups] (
  [GroupID] int IDENTITY(1,1) PRIMARY KEY,
  [GroupName] nvarchar(100) NOT NULL DEFAULT '',
  [TopicLimit] int NOT NULL DEFAULT 1,
  [PostLimit] int NOT NULL DEFAULT 1,
  [GroupIcon] nvarchar(255) NOT NULL DEFAULT '',
  [GroupTags] nvarchar(255) NOT NULL DEFAULT '',
  [GroupIntro] nvarchar(1000) NOT NULL DEFAULT '',
  [ViewCount] int NOT NULL DEFAULT 0,
  [TopicCount] int NOT NULL DEFAULT 0,
  [PostCount] int NOT NULL DEFAULT 0,
  [UserCount] int NOT NULL DEFAULT 0,
  [IsElite] int NOT NULL DEFAULT 0,
  [AddTime] datetime NULL,
  [UpdateTime] datetime NULL,
  [Keywords] nvarchar(255) NOT NULL DEFAULT '',
  [Description] nvarchar(255) NOT NULL DEFAULT ''
);
create table [Lorvobex_Topics] (
  [TopicID] int IDENTITY(1,1) PRIMARY KEY,
  [IsAudit] int NOT NULL DEFAULT 0,
  [GroupID] int NOT NULL DEFAULT 0,
  [UserID] int NOT NULL DEFAULT 0,
  [NickName] nvarchar(50) NOT NULL DEFAULT '',
  [Title] nvarchar(100) NOT NULL DEFAULT '',
  [Intro] nvarchar(255) NOT NULL DEFAULT '',
  [Content] ntext NULL,
  [IsTop] int NOT NULL DEFAULT 0,
  [IsElite] int NOT NULL DEFAULT 0,
  [IsDigest] int NOT NULL DEFAULT 0,
  [IsFlag] int NOT NULL DEFAULT 0,
  [IsLock] int NOT NULL DEFAULT 0,
  [IsCover] int NOT NULL DEFAULT 0,
  [ViewCount] int NOT NULL DEFAULT 0,
  [PostCount] int NOT NULL DEFAULT 0,
  [PubIP] nvarchar(50) NOT NULL DEFAULT '',
  [PubTime] datetime NULL,
  [UpdateTime] datetime NULL,
  [Keywords] nvarchar(255) NOT NULL DEFAULT '',
  [Description] nvarchar(255) NOT NULL DEFAULT '',
  [CoverPath] nvarchar(255) NOT NULL DEFAULT ''
);
create table [Lorvobex_Posts] (
  [PostID] int IDENTITY(1,1) PRIMARY KEY,
  [IsAudit] int NOT NULL DEFAULT 0,
  [ParentID] int NOT NULL DEFAULT 0,
  [GroupID] int NOT NULL DEFAULT 0,
  [TopicID] int NOT NULL DEFAULT 0,
  [UserID] int NOT NULL DEFAULT 0,
  [NickName] nvarchar(50) NOT NULL DEFAULT '',
  [Title] nvarchar(100) NOT NULL DEFAULT '',
  [Content] ntext NULL,
  [PubIP] nvarchar(50) NOT NULL DEFAULT '',
  [PubTime] datetime NULL
);
create table [Lorvobex_Tags] (
  [TagID] int IDENTITY(1,1) PRIMARY KEY,
  [TagName] nvarchar(50) NOT NULL DEFAULT '',
  [TagCount] int NOT NULL DEFAULT 0,
  [IsElite] int NOT NULL DEFAULT 0,
  [Keywords] nvarchar(255) NOT NULL DEFAULT '',
  [Description] nvarchar(255) NOT NULL DEFAULT ''
);
create table [Lorvobex_Pages] (
  [PageID] int IDENTITY(1,1) PRIMARY KEY,
  [OrderID] int NOT NULL DEFAULT 0,
  [PageTitle] nvarchar(100) NOT NULL DEFAULT '',
  [VisitFile] nvarchar(100) NOT NULL DEFAULT '',
  [PageContent] ntext NULL,
  [Keywords] nvarchar(255) NOT NULL DEFAULT '',
  [Description] nvarchar(255) NOT NULL DEFAULT '',
  [VisitUrl] nvarchar(255) NOT NULL DEFAULT ''
);
create table [Lorvobex_Applys] (
  [AppID] int IDENTITY(1,1) PRIMARY KEY,
  [UserID] int NOT NULL DEFAULT 0,
  [AppCall] nvarchar(50) NOT NULL DEFAULT '',
  [AppEmail] nvarchar(100) NOT NULL DEFAULT '',
  [AppIntro] nvarchar(255) NOT NULL DEFAULT '',
  [AddTime] datetime NULL
);
create table [Lorvobex_UFails] (
  [FailID] int IDENTITY(1,1) PRIMARY KEY,
  [UserName] nvarchar(255) NOT NULL DEFAULT '',
  [LoginIP] nvarchar(50) NOT NULL DEFAULT '',
  [LoginTime] datetime NULL,
  [FailNum] int NOT NULL DEFAULT 0
);
create table [Lorvobex_UOnlines] (
  [OnlineID] int IDENTITY(1,1) PRIMARY KEY,
  [UserName] nvarchar(255) NOT NULL DEFAULT '',
  [OSessionID] nvarchar(50) NOT NULL DEFAULT '',
  [LoginIP] nvarchar(50) NOT NULL DEFAULT '',
  [LoginTime] datetime NULL,
  [UpdateTime] datetime NULL
);
create table [Lorvobex_Svcs] (
  [SvcID] int IDENTITY(1,1) PRIMARY KEY,
  [UserID] int NOT NULL DEFAULT 0,
  [SvcType] int NOT NULL DEFAULT 0,
  [SvcCode] nvarchar(50) NOT NULL DEFAULT '',
  [AddTime] datetime NULL
);
create table [Lorvobex_Attachments] (
  [AttID] int IDENTITY(1,1) PRIMARY KEY,
  [UserID] int NOT NULL DEFAULT 0,
  [TopicID] int NOT NULL DEFAULT 0,
  [AttName] nvarchar(255) NOT NULL DEFAULT '',
  [AttPath] nvarchar(255) NOT NULL DEFAULT '',
  [AttSize] int NOT NULL DEFAULT 0,
  [AddTime] datetime NULL
);
create table [Qwx_Databases] (
  [DbID] int IDENTITY(1,1) PRIMARY KEY,
  [DbName] nvarchar(50) NOT NULL DEFAULT '',
  [DbPath] nvarchar(255) NOT NULL DEFAULT '',
  [AddTime] datetime NULL
);
