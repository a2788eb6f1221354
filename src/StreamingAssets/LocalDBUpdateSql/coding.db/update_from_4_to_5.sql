ALTER TABLE entire_trial_log ADD COLUMN difficulty TEXT;
ALTER TABLE thundergo_entire_trial_log ADD COLUMN difficulty TEXT;
