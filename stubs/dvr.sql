-- Stand-in for the recorder's database: its alarms and recordings in their plainest form.
DROP TABLE IF EXISTS alarm;
DROP TABLE IF EXISTS record;
CREATE TABLE alarm (alarm_id integer, cam_id integer, alarm_time timestamp, src_type integer, src_dev_type integer, alarm_src_id integer);
CREATE TABLE record (cam_id integer, start_time timestamp, end_time timestamp);
INSERT INTO alarm VALUES
 (1, 100001, '2026-12-01 09:10:00', 1, 1, 1),
 (2, 100001, '2026-12-01 10:05:00', 1, 1, 1),
 (3, 100002, '2026-12-01 10:20:00', 3, 1, 2),
 (4, 100001, '2026-12-01 15:30:00', 1, 1, 1),
 (5, 100002, '2026-12-01 14:00:00', 4, 1, 3);
INSERT INTO record VALUES
 (100001, '2026-12-01 08:00:00', '2026-12-01 12:00:00'),
 (100001, '2026-12-01 13:00:00', '2026-12-01 18:00:00'),
 (100002, '2026-12-01 09:00:00', '2026-12-01 11:00:00'),
 (100002, '2026-12-01 20:00:00', '2026-12-01 22:00:00');
-- Sample rows relative to the load time, so that the timelines at sign-in show something.
INSERT INTO alarm VALUES
 (11, 100001, now() - interval '20 minutes', 1, 1, 1),
 (12, 100002, now() - interval '45 minutes', 3, 1, 2),
 (13, 100001, now() - interval '5 hours', 1, 1, 1);
INSERT INTO record VALUES
 (100001, now() - interval '2 hours', now()),
 (100002, now() - interval '1 day', now() - interval '30 minutes');
