insert into [Lorvobex_Posts]([IsAudit],[ParentID],[GroupID],[TopicID],[UserID],[NickName],[Title],[Content],[PubIP],[PubTime]) values(0,0,1,1,1,(select [NickName] from [Lorvobex_Users] where [UserID]=1),N'回复：欢迎来到玩转点点通社区',N'<p>这是第一个测试回复。</p>','127.0.0.1',getdate());
insert into [Lorvobex_Posts]([IsAudit],[ParentID],[GroupID],[TopicID],[UserID],[NickName],[Title],[Content],[PubIP],[PubTime]) values(0,0,1,2,1,(select [NickName] from [Lorvobex_Users] where [UserID]=1),N'回复：小组使用说明',N'<p>有问题请在这里回复。</p>','127.0.0.1',getdate());
update [Lorvobex_Users] set [PostCount]=2 where [UserID]=1;
