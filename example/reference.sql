-- The reference rows a new database needs to take sample.xml; loads into both engines, after db/.
INSERT INTO ParametersBoekhouding VALUES (1, 6);
INSERT INTO Landen VALUES (1, 'BE'), (2, 'NL'), (3, 'FR');
INSERT INTO Gemeenten VALUES (1, '9000', 'Gent'), (2, '8400', 'Oostende'), (3, '8400', 'Stene'), (4, '2000', 'Antwerpen');
INSERT INTO Boekmaanden VALUES (1, '2026-01-01 00:00:00'), (2, '2026-02-01 00:00:00'), (3, '2026-03-01 00:00:00'),
  (4, '2026-04-01 00:00:00'), (5, '2026-05-01 00:00:00'), (6, '2026-06-01 00:00:00'), (7, '2026-07-01 00:00:00'),
  (8, '2026-08-01 00:00:00'), (9, '2026-09-01 00:00:00'), (10, '2026-10-01 00:00:00'), (11, '2026-11-01 00:00:00'),
  (12, '2026-12-01 00:00:00');
INSERT INTO Dagboeken VALUES (1, 'VD');
INSERT INTO DocumentTypes VALUES (1, 'Factuur'), (2, 'Creditnota');
INSERT INTO Munten VALUES (1, 'EUR');
INSERT INTO BTWvoeten VALUES (1, 0), (2, 6), (3, 21);
INSERT INTO BTWcodes_Verkoop VALUES (1, '0'), (2, '0ex'), (3, '6'), (4, '21');
INSERT INTO BTWvoetenPerCode_Verkoop VALUES (1, 1, 1, '2000-01-01 00:00:00'), (2, 1, 2, '2000-01-01 00:00:00'),
  (3, 2, 3, '2000-01-01 00:00:00'), (4, 3, 4, '2000-01-01 00:00:00'), (5, 3, 4, '2026-07-01 00:00:00');
INSERT INTO RekeningKlassen VALUES (1, '4'), (2, '7');
INSERT INTO RekeningGroepen VALUES (1, '40'), (2, '70');
INSERT INTO RekeningSubgroepen VALUES (1, '400'), (2, '700');
